/*
 * Represents a timed alarm set by a user at a location. It holds a timer span, a DateTime, a
 * message, an Enabled flag, a TriggerAt time and an optional link to an alarm. An explicit
 * conversion builds it from the local database record.
 */
using IxvoNix.Core.LocalDatabase.Models;
using System;

namespace IxvoNix.Core.Models
{
    public class PassiveAlarm : Entity
    {
        public TimeSpan Timer { get; set; }
        public DateTime DateTime { get; set; }

        public int LocationId { get; set; }
        public Location Location { get; set; }

        public string Message { get; set; }

        public string UserId { get; set; }
        public User User { get; set; }

        public bool Enabled { get; set; }

        public int? AlarmId { get; set; }
        public Alarm Alarm { get; set; }

        public DateTime TriggerAt { get; set; }

        /// <summary>
        /// Copies fields from the local record but not TriggerAt, which keeps DateTime's default
        /// value DateTime.MinValue; Location, User and Alarm stay null.
        /// </summary>
        public static explicit operator PassiveAlarm(LocalDatabase.Models.PassiveAlarm v)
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
