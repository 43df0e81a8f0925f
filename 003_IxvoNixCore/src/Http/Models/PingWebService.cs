/*
 * Checks whether a server address answers, using a short-lived client with a ten-second limit, and
 * counts any error as unreachable.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxvoNix.Core.Http.Models
{
    public static class PingWebService
    {
        /// <summary>
        /// True when the server at the address answers its ping route.
        /// </summary>
        public static async Task<bool> Ping(string address)
        {
            try
            {
                using (var httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    // The address is the server base without "/api"; the ping route is appended
                    // here.
                    var response = await httpClient.GetAsync(address + "/api/ping");
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception)
            {
                // Timeouts, malformed addresses and network errors all end here as false.
                return false;
            }
        }
    }
}
