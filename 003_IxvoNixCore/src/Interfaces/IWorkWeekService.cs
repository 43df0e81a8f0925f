using IxvoNix.Core.Models;
using System;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IWorkWeekService
    {
        Task<WorkWeek> GetWorkWeekAsync(int id);

        /// <summary>
        /// Item2 is true when the call failed; Item1 is the week returned alongside it.
        /// </summary>
        Task<Tuple<WorkWeek, bool>> CreateWorkWeekAsync(WorkWeek workWeek);

        Task<Tuple<WorkWeek, bool>> UpdateWorkWeekAsync(WorkWeek workWeek);

        /// <summary>
        /// Finds a week by user id and week number rather than by its int id.
        /// </summary>
        Task<WorkWeek> GetWorkWeekForUserAsync(string userId, int week);
    }
}
