/*
 * Manages the triggers tied to a work week over REST through HttpClientHelper. Each call returns
 * the helper's success flag.
 */
using Newtonsoft.Json;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using IxvoNix.Core.ViewModels;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxvoNix.Core.Services
{
    public class TriggersService : ITriggersService
    {
        public async Task<bool> CreateAsync(int workWeekId, CreateTriggerViewModel triggerVM)
        {
            return await HttpClientHelper.PostBoolAsync($"triggers/workweek/{workWeekId}", triggerVM);
        }

        public async Task<bool> DeleteAsync(int workWeekId)
        {
            // Delete and reschedule send the current UserInfo.UserName as the whole request body,
            // so they depend on that value being set.
            return await HttpClientHelper.PostBoolAsync($"triggers/workweek/delete/{workWeekId}", UserInfo.UserName);
        }

        public async Task<bool> RescheduleAsync(int workWeekId)
        {
            return await HttpClientHelper.PostBoolAsync($"triggers/workweek/reschedule/{workWeekId}", UserInfo.UserName);
        }
    }
}
