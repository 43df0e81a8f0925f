/*
 * Describes a raised alarm with optional device, location and user links and a list of updates
 * that determines its status. An explicit conversion builds it from the local database record of
 * the same name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using IxvoNix.Core.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Core.Models
{
    public class Alarm : Entity
    {
        public DateTime TimeStamp { get; set; }

        public int? DeviceId { get; set; }
        public Device Device { get; set; }

        public int? LocationId { get; set; }
        public Location Location { get; set; }

        public string UserId { get; set; }
        public User User { get; set; }

        public AlarmType AlarmType { get; set; }

        public string Message { get; set; }

        public bool WasTerminated { get; set; }
        public List<AlarmUpdate> AlarmUpdates { get; set; }

        /// <summary>
        /// Returns Rejected if any update at all has type Reject, whatever other updates exist; a
        /// null or empty list yields Active.
        /// </summary>
        public AlarmStatus GetAlarmStatus()
        {
            if (AlarmUpdates != null && AlarmUpdates.Any(u => u.UpdateType == AlarmUpdateType.Reject))
            {
                return AlarmStatus.Rejected;
            }

            return AlarmStatus.Active;
        }

        /// <summary>
        /// Copies only scalar fields; navigation properties stay null and AlarmUpdates starts
        /// empty, so a converted alarm reports Active.
        /// </summary>
        public static explicit operator Alarm(LocalDatabase.Models.Alarm v)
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
                WasTerminated = v.WasTerminated,
                AlarmUpdates = new List<AlarmUpdate>()
            };
        }

        public override string ToString()
        {
            // An Id of -1 prints as an empty string, while any other Id, including 0, prints as
            // its number.
            if (Id == -1)
            {
                return "";
            }

            return Id.ToString();
        }
    }
}
