/*
 * Fetches configuration entries over REST through HttpClientHelper, either by numeric id, by
 * string key, or several at once.
 */
using Newtonsoft.Json;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using IxvoNix.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxvoNix.Core.Services
{
    public class ConfigurationService : IConfigurationService
    {
        public ConfigurationService()
        {

        }

        public async Task<Configuration> GetConfigurationAsync(int id)
        {
            return await HttpClientHelper.GetAsync<Configuration>($"configuration/{id}");
        }

        public async Task<Configuration> GetConfigurationAsync(string key)
        {
            return await HttpClientHelper.GetAsync<Configuration>($"configuration/key/{key}");
        }

        /// <summary>
        /// The batch lookup sends the list of keys as a POST body rather than as a query, and
        /// returns the list the helper deserializes.
        /// </summary>
        public async Task<List<Configuration>> GetConfigurationsAsync(IEnumerable<string> keys)
        {
            return await HttpClientHelper.PostAsync<List<Configuration>>("configuration/getConfigs", keys);
        }
    }
}
