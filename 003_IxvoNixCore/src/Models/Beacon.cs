/*
 * Identifies a beacon by three ids and ties it to one alarm.
 */
using System;

namespace IxvoNix.Core.Models
{
    public class Beacon : Entity, IComparable
    {
        public string Id1 { get; set; } // uuid
        public int Id2 { get; set; } // major
        public int Id3 { get; set; } // minor

        public int AlarmId { get; set; }
        public Alarm Alarm { get; set; }

        /// <summary>
        /// Returns 1 for null, 0 only for a SharedBeacon whose three ids match, and -1 otherwise,
        /// so it tests for a match rather than ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            var shared = obj as SharedBeacon;
            if (shared != null && Id1 == shared.Id1 && Id2 == Convert.ToInt32(shared.Id2) && Convert.ToInt32(shared.Id3) == Id3)
            {
                return 0;
            }

            return -1;
        }
    }
}
