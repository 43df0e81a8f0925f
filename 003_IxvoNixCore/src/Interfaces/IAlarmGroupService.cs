/*
 * Async contract to fetch alarm groups by id, all at once, or for one user's id.
 */
using IxvoNix.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IAlarmGroupService
    {
        Task<AlarmGroup> GetAlarmGroupAsync(int id);
        Task<List<AlarmGroup>> GetAlarmGroupsAsync();
        Task<List<AlarmGroup>> GetAlarmGroupForUserAsync(string userId);
    }
}
