/*
 * Text attached to one alarm update through AlarmUpdateId.
 */
namespace IxvoNix.Core.Models
{
    public class Message : Entity
    {
        public string Text { get; set; }

        public int AlarmUpdateId { get; set; }
        public AlarmUpdate AlarmUpdate { get; set; }
    }
}
