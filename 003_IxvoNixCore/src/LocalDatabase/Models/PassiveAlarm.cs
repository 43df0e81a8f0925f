/*
 * Local SQLite row for a passive alarm, made from the core PassiveAlarm by an explicit cast that
 * copies all eight fields.
 */
using SQLite;
using System;

namespace IxvoNix.Core.LocalDatabase.Models
{
    /// <summary>
    /// The passive alarm whose timer currently runs.
    /// </summary>
    public class PassiveAlarm
    {
        [PrimaryKey]
        public int Id { get; set; }
        /// <summary>
        /// Timer is a duration while DateTime is a point in time; the cast copies both unchanged.
        /// </summary>
        public TimeSpan Timer { get; set; }
        public DateTime DateTime { get; set; }
        public int LocationId { get; set; }
        public string Message { get; set; }
        public string UserId { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// Nullable, so the cast carries a missing AlarmId over as null.
        /// </summary>
        public int? AlarmId { get; set; }

        public static explicit operator PassiveAlarm(Core.Models.PassiveAlarm v)
        {
            return new PassiveAlarm()
            {
                Id = v.Id,
                DateTime = v.DateTime,
                LocationId = v.LocationId,
                Message = v.Message,
                Timer = v.Timer,
                UserId = v.UserId,
                AlarmId = v.AlarmId,
                Enabled = v.Enabled
            };
        }
    }
}
