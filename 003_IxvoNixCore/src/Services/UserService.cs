/*
 * Calls the user REST routes and keeps a local copy of the current user in the Xamarin.Auth
 * account store. Loading the current user replaces the stored account as a side effect. The access
 * check uses its own HttpClient with the stored bearer token, so it can read status codes
 * directly.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Auth;

using IxvoNix.Core.Helpers;
using IxvoNix.Core.Models;
using IxvoNix.Core.Interfaces;

namespace IxvoNix.Core.Services
{
    public class UserService : IUserService, IService
    {
        public UserService()
        {

        }

        public async Task<bool> ChangePasswordAsync(ChangePassword passowrd)
        {
            return await HttpClientHelper.PostBoolAsync("users/change", passowrd);
        }

        public async Task<User> GetCurrentUserAsync(string email)
        {
            var response = await HttpClientHelper.GetAsync<User>($"users/{email}");
            // Runs before the user is returned. It swallows its own exceptions, so a storage
            // failure does not change the result, and a null user leaves the store untouched.
            SaveCredentials(response);
            return response;
        }

        public async Task<bool> GetUserAcessAsync(string id)
        {
            return await HttpClientHelper.GetAsync<bool>($"users/access/{id}");
        }

        public async Task<bool> CheckForAccessAsync(string id)
        {
            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", SettingsHelper.AuthToken);

            var requestUrl =
              new Uri(string.Format(RestApiSettings.RestUrl, $"users/access/{id}"));                

            try
            {
                var response = await httpClient.GetAsync(requestUrl);
                if (response.IsSuccessStatusCode)
                {
                    var jsonResult = await response.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<bool>(jsonResult);
                }

                // A 408 timeout counts as access granted, while any other failed status, e.g. 403,
                // falls through to false.
                if (response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
                {
                    return true;
                }
            }
            catch(Exception e)
            {
                // Network exceptions and parsing exceptions also give false.
                return false;
            }

            return false;
        }

        private void SaveCredentials(User user)
        {
            try
            {
                if (user != null)
                {
                    // The first account stored under this service name is deleted before the new
                    // one is saved, so the new account replaces the previous user's record.
                    var account = AccountStore.Create().FindAccountsForService("MidebexStore").FirstOrDefault();
                    if (account != null)
                    {
                        AccountStore.Create().Delete(account, "MidebexStore");
                    }

                    var userAccount = new Account { Username = user.Email };
                    userAccount.Properties.Add("id", user.Id);

                    // The phone number is stored only when present; the other properties are added
                    // even when they are null.
                    if (user.PhoneNumber != null)
                    {
                        userAccount.Properties.Add("phonenumber", user.PhoneNumber);
                    }

                    userAccount.Properties.Add("email", user.Email);
                    userAccount.Properties.Add("firstname", user.FirstName);
                    userAccount.Properties.Add("lastname", user.LastName);

                    AccountStore.Create().Save(userAccount, "MidebexStore");
                }
            }
            catch (Exception e)
            {
                ;
            }
        }
    }
}
