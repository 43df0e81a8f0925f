/*
 * Join row linking one user, by string id, to one alarm group.
 */
namespace IxvoNix.Core.Models
{
    public class AlarmGroupUser : Entity
    {
        public string UserId { get; set; }
        public User User { get; set; }

        public int AlarmGroupId { get; set; }
        public AlarmGroup AlarmGroup { get; set; }
    }
}
