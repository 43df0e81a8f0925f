// Stands in for Xamarin.Auth's AccountStore: accounts kept per service in a JSON file in the
// app's private storage (the personal folder), so they last across restarts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Xamarin.Auth
{
    public class AccountStore
    {
        private static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), ".xamarin.auth.accounts.json");

        public static AccountStore Create()
        {
            return new AccountStore();
        }

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            return Load().TryGetValue(serviceId, out var accounts) ? accounts : new List<Account>();
        }

        public void Save(Account account, string serviceId)
        {
            var store = Load();
            if (!store.TryGetValue(serviceId, out var accounts))
            {
                store[serviceId] = accounts = new List<Account>();
            }
            accounts.RemoveAll(a => a.Username == account.Username);
            accounts.Add(account);
            Write(store);
        }

        public void Delete(Account account, string serviceId)
        {
            var store = Load();
            if (store.TryGetValue(serviceId, out var accounts))
            {
                accounts.RemoveAll(a => a.Username == account.Username);
                Write(store);
            }
        }

        private static Dictionary<string, List<Account>> Load()
        {
            if (!File.Exists(FilePath))
            {
                return new Dictionary<string, List<Account>>();
            }
            return JsonSerializer.Deserialize<Dictionary<string, List<Account>>>(File.ReadAllText(FilePath));
        }

        private static void Write(Dictionary<string, List<Account>> store)
        {
            // Writes the whole store as plain JSON; Xamarin.Auth on Android keeps accounts in a
            // password-protected key store file instead.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(store));
        }
    }
}
