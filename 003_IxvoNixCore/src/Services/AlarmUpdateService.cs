/*
 * Creates and reads alarm updates over REST through HttpClientHelper. An update can be read by its
 * own id, or all the updates that belong to one alarm can be listed.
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
    public class AlarmUpdateService : IAlarmUpdateService
    {
        public AlarmUpdateService()
        {

        }

        public async Task<AlarmUpdate> CreateAlarmUpdateAsync(AlarmUpdate alarmUpdate)
        {
            return await HttpClientHelper.PostAsync<AlarmUpdate>("alarmupdates", alarmUpdate);
        }

        public async Task<AlarmUpdate> GetAlarmUpdateAsync(int id)
        {
            return await HttpClientHelper.GetAsync<AlarmUpdate>($"alarmupdates/{id}");
        }

        public async Task<List<AlarmUpdate>> GetAlarmUpdatesAsync(int alarmId)
        {
            // The parameter is the parent alarm's id, not an update id, e.g. 7 gives
            // alarmupdates/alarm/7.
            return await HttpClientHelper.GetAsync<List<AlarmUpdate>>($"alarmupdates/alarm/{alarmId}");
        }        
    }
}
