/*
 * Reads the signed-in user's details from the Xamarin.Auth platform account store. Every property
 * is a separate lookup, so a value can change between two reads if the account is replaced. The
 * property keys must already exist in the account's Properties dictionary.
 */
using Newtonsoft.Json;
using IxvoNix.Core.Models;
using System.Linq;

namespace IxvoNix.Core.Helpers
{
    /// <summary>
    /// Each member re-reads the first account stored under "MidebexStore" on every call, and
    /// returns null when no account is stored.
    /// </summary>
    public static class UserInfo 
    {
        public static string UserName { get => Xamarin.Auth.AccountStore.Create().FindAccountsForService("MidebexStore").FirstOrDefault()?.Username; }
        public static string Id { get => Xamarin.Auth.AccountStore.Create().FindAccountsForService("MidebexStore").FirstOrDefault()?.Properties["id"]; }
        /// <summary>
        /// Joins the first and last name with one space. For firstname "Ann" and lastname "Lee"
        /// this gives "Ann Lee". A null part concatenates as empty, so a null first name gives "
        /// Lee".
        /// </summary>
        public static string Name
        {
            get {
                var account = Xamarin.Auth.AccountStore.Create().FindAccountsForService("MidebexStore").FirstOrDefault();

                if (account == null)
                    return null;

                return account.Properties["firstname"] + " " + account.Properties["lastname"];
            }
        }
        public static string Email { get => Xamarin.Auth.AccountStore.Create().FindAccountsForService("MidebexStore").FirstOrDefault()?.Properties["email"]; }
        public static string PhoneNumber { get => Xamarin.Auth.AccountStore.Create().FindAccountsForService("MidebexStore").FirstOrDefault()?.Properties["phonenumber"]; }
    }
}
