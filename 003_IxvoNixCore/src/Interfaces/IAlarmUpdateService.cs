/*
 * Async contract to fetch one alarm update by id, list the updates of an alarm, or create an
 * update.
 */
using IxvoNix.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IAlarmUpdateService
    {
        Task<AlarmUpdate> GetAlarmUpdateAsync(int id);
        Task<List<AlarmUpdate>> GetAlarmUpdatesAsync(int alarmId);
        Task<AlarmUpdate> CreateAlarmUpdateAsync(AlarmUpdate alarmUpdate);
    }
}
