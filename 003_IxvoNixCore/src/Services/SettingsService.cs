/*
 * Creates, loads and saves a user's settings record through HttpClientHelper. Loading is by user
 * id, and saving is by the record's own id.
 */
using Newtonsoft.Json;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using IxvoNix.Core.Helpers;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxvoNix.Core.Services
{
    public class SettingsService : ISettingsService
    {
        public SettingsService()
        {

        }

        public async Task<Settings> CreateSettingsAsync(Settings settings)
        {
            return await HttpClientHelper.PostAsync<Settings>("settings", settings);
        }

        public async Task<Settings> GetSettingsAsync(string userId)
        {
            return await HttpClientHelper.GetAsync<Settings>($"settings/user/{userId}");
        }

        public async Task<Settings> SaveSettingsAsync(Settings settings)
        {
            // Saving issues a PUT on settings.Id, so the settings must come from a create or a
            // load and carry that id.
            return await HttpClientHelper.PutAsync<Settings>($"settings/{settings.Id}", settings);
        }
    }
}
