/*
 * Local SQLite row tying a week number to a work plan Id for a user, made from the core WorkWeek
 * by an explicit cast that copies its four fields.
 */
using SQLite;

namespace IxvoNix.Core.LocalDatabase.Models
{
    public class WorkWeek
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int Week { get; set; }
        public int WorkPlanId { get; set; }
        public string UserId { get; set; }

        public static explicit operator WorkWeek(Core.Models.WorkWeek v)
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
