/*
 * Reads, creates and updates work weeks through HttpClientHelper. Create and update return a tuple
 * of the work week the helper returns and the helper's flag.
 */
using Newtonsoft.Json;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using IxvoNix.Core.Helpers;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxvoNix.Core.Services
{
    public class WorkWeekService : IWorkWeekService
    {
        public WorkWeekService()
        {

        }

        public async Task<WorkWeek> GetWorkWeekAsync(int id)
        {
            return await HttpClientHelper.GetAsync<WorkWeek>($"workweeks/{id}");
        }
        
        public async Task<WorkWeek> GetWorkWeekForUserAsync(string userId, int week)
        {
            // A user's week is addressed by user id and week number in the path, e.g. user "u1"
            // and week 12 give workweeks/u1/12.
            return await HttpClientHelper.GetAsync<WorkWeek>($"workweeks/{userId}/{week}");
        }        

        public async Task<Tuple<WorkWeek, bool>> CreateWorkWeekAsync(WorkWeek workWeek)
        {
            return await HttpClientHelper.TuplePostAsync<WorkWeek>("workweeks", workWeek);
        }

        public async Task<Tuple<WorkWeek, bool>> UpdateWorkWeekAsync(WorkWeek workWeek)
        {
            return await HttpClientHelper.TuplePutAsync<WorkWeek>($"workweeks/{workWeek.Id}", workWeek);
        }
    }
}
