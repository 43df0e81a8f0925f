/*
 * Assigns a user to a work plan for one week number. An explicit conversion builds it from the
 * local database record.
 */
namespace IxvoNix.Core.Models
{
    public class WorkWeek : Entity
    {
        public int Week { get; set; }
        public int WorkPlanId { get; set; }
        public WorkPlan WorkPlan { get; set; }

        public string UserId { get; set; }
        public User User { get; set; }

        /// <summary>
        /// Copies the four scalar fields; WorkPlan and User stay null.
        /// </summary>
        public static explicit operator WorkWeek(LocalDatabase.Models.WorkWeek v)
        {
            return new WorkWeek()
            {
                Id = v.Id,
                UserId = v.UserId,
                Week = v.Week,
                WorkPlanId = v.WorkPlanId
            };
        }
    }
}
