/*
 * Records one change to an alarm, with its update type, acting user, optional location and
 * attached messages. User and location names are kept as plain strings next to their foreign keys.
 */
using IxvoNix.Core.Models.Enums;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.Models
{
    public class AlarmUpdate : Entity
    {
        /// <summary>
        /// Sets the creation time in UTC; callers can still overwrite it.
        /// </summary>
        public AlarmUpdate()
        {
            TimeStamp = DateTime.UtcNow;
        }

        public int AlarmId { get; set; }
        public Alarm Alarm { get; set; }

        public AlarmUpdateType UpdateType { get; set; }

        public string UserId { get; set; }
        public User User { get; set; }

        public string Message { get; set; }

        public DateTime TimeStamp { get; set; }

        public int? LocationId { get; set; }
        public Location Location { get; set; }

        public bool? IsFromStationaryDevice { get; set; }

        public string UserName { get; set; }
        public string LocationName { get; set; }

        public string ClientId { get; set; }

        public List<Message> Messages { get; set; }
    }
}
