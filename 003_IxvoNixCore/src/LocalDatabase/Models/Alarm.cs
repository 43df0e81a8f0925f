/*
 * Local SQLite row for an alarm, made from the core Alarm model by an explicit cast that copies
 * the fields both types share.
 */
using IxvoNix.Core.Models.Enums;
using SQLite;
using System;

namespace IxvoNix.Core.LocalDatabase.Models
{
    /// <summary>
    /// A stored alarm: the raised active alarm, or (Passive) a fired passive alarm.
    /// </summary>
    public class Alarm
    {
        /// <summary>
        /// Id is the table's primary key and comes straight from the core model, so the local key
        /// equals the core model's Id.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public bool Passive { get; set; }
        public AlarmType AlarmType { get; set; }
        public int? DeviceId { get; set; }
        public int? LocationId { get; set; }
        public string Message { get; set; }
        public DateTime TimeStamp { get; set; }
        public string UserId { get; set; }
        public bool WasTerminated { get; set; }

        /// <summary>
        /// Passive is not copied, so it stays false after the cast; a null v throws
        /// NullReferenceException.
        /// </summary>
        public static explicit operator Alarm(Core.Models.Alarm v)
        {
            return new Alarm()
            {
                Id = v.Id,
                AlarmType = v.AlarmType,
                DeviceId = v.DeviceId,
                LocationId = v.LocationId,
                Message = v.Message,
                TimeStamp = v.TimeStamp,
                UserId = v.UserId,
                WasTerminated = v.WasTerminated
            };
        }
    }
}
