using SQLite;

namespace IxvoNix.Core.LocalDatabase.Models
{
    /// <summary>
    /// A work plan with its work days kept as JSON.
    /// </summary>
    public class WorkPlan
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string UserId { get; set; }
        public string WorkDays { get; set; }
    }
}
