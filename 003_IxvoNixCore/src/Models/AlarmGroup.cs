/*
 * Named, tagged group of users, joined to them through AlarmGroupUser rows.
 */
using System.Collections.Generic;

namespace IxvoNix.Core.Models
{
    public class AlarmGroup : Entity
    {
        public string Name { get; set; }
        public string Tag { get; set; }

        public List<AlarmGroupUser> AlarmGroupUsers { get; set; }
    }
}
