/*
 * Reads alarm groups from the REST API through HttpClientHelper: one group by id, the groups
 * linked to a user, or all of them. The class keeps no state.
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
    public class AlarmGroupService : IAlarmGroupService
    {
        public AlarmGroupService()
        {

        }

        public async Task<AlarmGroup> GetAlarmGroupAsync(int id)
        {
            return await HttpClientHelper.GetAsync<AlarmGroup>($"alarmgroups/{id}");
        }

        public async Task<List<AlarmGroup>> GetAlarmGroupForUserAsync(string userId)
        {
            // The user id goes into the path as given, e.g. user "u1" gives
            // alarmgroups/getaguserid/u1.
            return await HttpClientHelper.GetAsync<List<AlarmGroup>>($"alarmgroups/getaguserid/{userId}");
        }

        public async Task<List<AlarmGroup>> GetAlarmGroupsAsync()
        {
            return await HttpClientHelper.GetAsync<List<AlarmGroup>>($"alarmgroups/");
        }
    }
}
