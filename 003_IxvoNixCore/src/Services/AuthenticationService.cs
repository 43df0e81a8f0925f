/*
 * Logs in against the REST API's token route with its own HttpClient. On success it stores the
 * returned access token and an authenticated flag in SettingsHelper, where later requests read
 * them. Logout only reports that flag.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Models;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IAuthenticationService = IxvoNix.Core.Interfaces.IAuthenticationService;

namespace IxvoNix.Core.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        private HttpClient httpClient;

        public AuthenticationService()
        {

            httpClient = new HttpClient();
            // A response larger than 256000 bytes makes the request throw, and the catch below
            // turns that into false.
            httpClient.MaxResponseContentBufferSize = 256000;
        }

        public async Task<bool> AuthenticateAsync(string username, string password)
        {

            // RestUrl is a format string, and its placeholder is filled with the route "jwt".
            var requestUrl =
              new Uri(string.Format(RestApiSettings.RestUrl, "jwt"));

            var jsonContent = new StringContent(JsonConvert.SerializeObject(
                new { username, password }), Encoding.UTF8, "application/json");

            try
            {
                var response = await httpClient.PostAsync(requestUrl, jsonContent);
                if (response.IsSuccessStatusCode)
                {
                    var jsonResult = await response.Content.ReadAsStringAsync();

                    // The token is read from the "access_token" property of the JSON body; the
                    // cast yields null when that property is absent.
                    SettingsHelper.AuthToken = (string)JObject.Parse(jsonResult)["access_token"];

                    SettingsHelper.IsAuthenticated = true;

                    return true;
                }
                else
                {
                    // Any status that is not a success returns false and leaves the stored token
                    // and flag unchanged.
                    var error = await response.Content.ReadAsStringAsync();
                    return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Changes no state: it returns true when the user is marked as authenticated and false
        /// otherwise.
        /// </summary>
        public Task<bool> LogoutAsync()
        {
            if (!SettingsHelper.IsAuthenticated)
            {
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }
    }
}
