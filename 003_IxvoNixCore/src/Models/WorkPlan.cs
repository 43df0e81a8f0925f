/*
 * Core work plan that holds its work days as a list of WorkDay objects.
 */
using System.Collections.Generic;

namespace IxvoNix.Core.Models
{
    public class WorkPlan : Entity
    {
        public string Name { get; set; }
        public string UserId { get; set; }
        public List<WorkDay> WorkDays { get; set; }
    }
}
