using IxvoNix.Core.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IWorkPlanService
    {
        Task<WorkPlan> GetWorkPlanAsync(int id);

        /// <summary>
        /// Takes a user id string, unlike the int plan ids used elsewhere.
        /// </summary>
        Task<List<WorkPlan>> GetAllWorkPlansForUserAsync(string id);

        /// <summary>
        /// Item2 of the tuple is true when the call failed; Item1 is the plan returned with it.
        /// </summary>
        Task<Tuple<WorkPlan, bool>> CreateWorkPlanAsync(WorkPlan workPlan);

        Task<Tuple<WorkPlan, bool>> UpdateWorkPlanAsync(WorkPlan workPlan);
    }
}
