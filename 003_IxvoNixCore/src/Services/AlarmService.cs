/*
 * Client for the alarm REST routes. It creates alarms, reads one or many, fetches an alarm's
 * location, lists alarms per user or per user inbox, updates an alarm and terminates one. Each
 * call hands a relative route, and a body where needed, to HttpClientHelper and returns its
 * result, and the class holds no state.
 */
using Newtonsoft.Json;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using IxvoNix.Core.Helpers;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using IxvoNix.Core.ViewModels;

namespace IxvoNix.Core.Services
{
    public class AlarmService : IAlarmService
    {
        public AlarmService()
        {

        }

        public async Task<Alarm> CreateAlarmAsync(Alarm alarm)
        {
            return await HttpClientHelper.PostAsync<Alarm>("alarms", alarm);
        }

        public async Task<Alarm> GetAlarmAsync(int id)
        {
            return await HttpClientHelper.GetAsync<Alarm>($"alarms/{id}");
        }

        public async Task<Location> GetAlarmLocationAsync(int id)
        {
            return await HttpClientHelper.GetAsync<Location>($"alarms/location/{id}");
        }

        public async Task<bool> TerminateAlarmAsync(int id, TerminateAlarmViewModel model)
        {
            // Termination posts the view model and returns only the helper's success flag, not an
            // updated alarm.
            return await HttpClientHelper.PostBoolAsync($"alarms/terminate/{id}", model);
        }

        public async Task<List<Alarm>> GetAlarmsAsync()
        {
            return await HttpClientHelper.GetAsync<List<Alarm>>($"alarms");
        }

        public async Task<List<Alarm>> GetAlarmsUserAsync(string id)
        {
            return await HttpClientHelper.GetAsync<List<Alarm>>($"alarms/user/{id}");
        }

        public async Task<List<AlarmViewModel>> GetAlarmsInboxAsync(string id)
        {
            // The inbox comes back already shaped as AlarmViewModel items rather than as full
            // Alarm objects.
            return await HttpClientHelper.GetAsync<List<AlarmViewModel>>($"alarms/inbox/user/{id}");
        }

        public async Task<Alarm> UpdateAlarmAsync(Alarm alarm)
        {
            // The route is built from alarm.Id, so the alarm passed in must carry its server id.
            return await HttpClientHelper.PutAsync<Alarm>($"alarms/{alarm.Id}", alarm);
        }
    }
}
