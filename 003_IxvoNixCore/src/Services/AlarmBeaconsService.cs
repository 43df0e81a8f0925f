/*
 * Wraps the beacon REST routes. Each method hands a relative route, and a body where needed, to
 * HttpClientHelper and returns what it gets back.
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
    public class AlarmBeaconsService : IAlarmBeaconsService
    {
        public AlarmBeaconsService()
        {

        }

        public async Task<Beacon> CreateAsync(Beacon beacon)
        {
            return await HttpClientHelper.PostAsync<Beacon>("alarmbeacons", beacon);
        }

        public async Task<Beacon> GetUniqueAsync(string id1, int id2, int id3)
        {
            // The beacon is found by three ids sent as query parameters, e.g. id1 "abc", id2 1,
            // id3 2 give alarmbeacons?id1=abc&id2=1&id3=2.
            return await HttpClientHelper.GetAsync<Beacon>($"alarmbeacons?id1={id1}&id2={id2}&id3={id3}");
        }

        public async Task<Beacon> UpdateAsync(Beacon beacon)
        {
            // The route takes beacon.Id, so the beacon must already carry its server id.
            return await HttpClientHelper.PutAsync<Beacon>($"alarmbeacons/{beacon.Id}", beacon);
        }
    }
}
