/*
 * Every REST call takes one path. The public methods choose the HTTP method and hand off to
 * SendAsync, which builds the address from RestApiSettings.RestUrl, adds the bearer token and an
 * optional JSON body, and turns any thrown exception into a null response. ReadAsync then counts a
 * null or non-success response, or a body that fails to read or parse, as a failure. All calls
 * share one static HttpClient.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace IxvoNix.Core.Helpers
{
    /// <summary>
    /// Calls a route of the REST service (RestApiSettings.RestUrl) with the bearer token and JSON
    /// bodies. A failed call gives null/default/false; in the tuples Item2 is true when the call
    /// failed.
    /// </summary>
    public static class HttpClientHelper
    {
        /// <summary>
        /// One client is shared by all calls; the token goes on each request message, not on the
        /// client.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();

        public static async Task<T> GetAsync<T>(string route)
        {
            return (await ReadAsync<T>(HttpMethod.Get, route, null)).Item1;
        }

        public static async Task<T> PostAsync<T>(string route, object body)
        {
            return (await ReadAsync<T>(HttpMethod.Post, route, body)).Item1;
        }

        /// <summary>
        /// The response is discarded, so a failure passes without notice.
        /// </summary>
        public static async Task PostAsync(string route, object body)
        {
            await SendAsync(HttpMethod.Post, route, body);
        }

        public static async Task<T> PutAsync<T>(string route, object body)
        {
            return (await ReadAsync<T>(HttpMethod.Put, route, body)).Item1;
        }

        public static async Task<bool> PostBoolAsync(string route, object body)
        {
            var response = await SendAsync(HttpMethod.Post, route, body);
            // Only a success status counts; a network error gives a null response and so false.
            return response != null && response.IsSuccessStatusCode;
        }

        public static Task<Tuple<T, bool>> TuplePostAsync<T>(string route, object body)
        {
            return ReadAsync<T>(HttpMethod.Post, route, body);
        }

        public static Task<Tuple<T, bool>> TuplePutAsync<T>(string route, object body)
        {
            return ReadAsync<T>(HttpMethod.Put, route, body);
        }

        /// <summary>
        /// Item2 false means success. A successful call whose body deserializes to null still gives
        /// (null, false).
        /// </summary>
        private static async Task<Tuple<T, bool>> ReadAsync<T>(HttpMethod method, string route, object body)
        {
            var response = await SendAsync(method, route, body);
            if (response == null || !response.IsSuccessStatusCode)
            {
                return Tuple.Create(default(T), true);
            }

            try
            {
                var json = await response.Content.ReadAsStringAsync();
                return Tuple.Create(JsonConvert.DeserializeObject<T>(json), false);
            }
            catch (Exception)
            {
                return Tuple.Create(default(T), true);
            }
        }

        private static async Task<HttpResponseMessage> SendAsync(HttpMethod method, string route, object body)
        {
            try
            {
                // The route "alarms/5" becomes WebService + "/api/alarms/5". An empty WebService
                // leaves a relative string, so new Uri throws and the catch returns null.
                var request = new HttpRequestMessage(method, new Uri(string.Format(RestApiSettings.RestUrl, route)));
                // The token is read from the settings file on each request, so a newly stored
                // token is used at once.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", SettingsHelper.AuthToken);
                if (body != null)
                {
                    // GET calls pass null and so send no body.
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }

                return await httpClient.SendAsync(request);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
