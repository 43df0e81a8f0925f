/*
 * Async contract for alarms: list them, fetch one or its location by id, list a user's alarms or
 * inbox view models, and create or update alarms.
 */
using IxvoNix.Core.Models;
using IxvoNix.Core.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IAlarmService
    {
        Task<List<Alarm>> GetAlarmsAsync();

        Task<Location> GetAlarmLocationAsync(int id);
        Task<Alarm> GetAlarmAsync(int id);
        Task<List<Alarm>> GetAlarmsUserAsync(string id);
        Task<List<AlarmViewModel>> GetAlarmsInboxAsync(string id);
        Task<Alarm> CreateAlarmAsync(Alarm alarm);
        /// <summary>
        /// Ends an alarm using the termination details in the model, and reports the outcome as a
        /// bool.
        /// </summary>
        Task<bool> TerminateAlarmAsync(int id, TerminateAlarmViewModel model);


        Task<Alarm> UpdateAlarmAsync(Alarm alarm);
    }
}
