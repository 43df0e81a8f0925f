/*
 * Async contract for passive alarms: register one, update one, and find the user's active one or
 * the one tied to an alarm id.
 */
using IxvoNix.Core.Models;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IPassiveAlarmService
    {
        Task<PassiveAlarm> RegisterAlarmAsync(PassiveAlarm passiveAlarm);
        Task<PassiveAlarm> GetActivePassiveAlarmAsync(string userId);
        Task<PassiveAlarm> UpdateAlarmAsync(PassiveAlarm passiveAlarm);
        Task<PassiveAlarm> GetPassiveForAlarmAsync(int alarmId);
    }
}
