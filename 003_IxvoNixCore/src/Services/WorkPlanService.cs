/*
 * Creates, lists, reads and updates work plans through HttpClientHelper. Create and update return
 * a tuple that pairs the work plan the helper gives back with a flag from the helper. Reads return
 * the plan or the list directly.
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
    public class WorkPlanService : IWorkPlanService
    {
        public WorkPlanService()
        {

        }

        public async Task<Tuple<WorkPlan, bool>> CreateWorkPlanAsync(WorkPlan workPlan)
        {
            return await HttpClientHelper.TuplePostAsync<WorkPlan>("workplans", workPlan);
        }

        public async Task<List<WorkPlan>> GetAllWorkPlansForUserAsync(string id)
        {
            return await HttpClientHelper.GetAsync<List<WorkPlan>>($"workplans/getforuser/{id}");
        }

        public async Task<WorkPlan> GetWorkPlanAsync(int id)
        {
            return await HttpClientHelper.GetAsync<WorkPlan>($"workplans/getworkplan/{id}");
        }

        public async Task<Tuple<WorkPlan, bool>> UpdateWorkPlanAsync(WorkPlan workPlan)
        {
            // The route uses workPlan.Id, so the plan must already exist on the server.
            return await HttpClientHelper.TuplePutAsync<WorkPlan>($"workplans/{workPlan.Id}", workPlan);
        }
    }
}
