/*
 * A flat, list-friendly view of an alarm. It is built from an Alarm by an explicit cast that
 * copies the alarm's fields, renders the user as text and derives an approval flag.
 */
using IxvoNix.Core.Models;
using IxvoNix.Core.Models.Communication;
using IxvoNix.Core.Models.Enums;
using System;
using System.Linq;

namespace IxvoNix.Core.ViewModels
{
    public class AlarmViewModel
    {
        public int Id { get; set; }
        public DateTime TimeStamp { get; set; }
        public string UserName { get; set; }
        public string UserId { get; set; }
        public AlarmType AlarmType { get; set; }
        public string Message { get; set; }
        public bool WasTerminated { get; set; }
        public bool WasApproved { get; set; }

        public override string ToString()
        {
            // An Id of -1 renders as an empty string; any other id, e.g. 42, renders as "42".
            if (this.Id == -1)
            {
                return "";
            }

            return Id.ToString();
        }

        public static explicit operator AlarmViewModel(Alarm alarm)
        {
            // WasApproved is true when any update has type Approve, e.g. two updates with one of
            // type Approve give true, and none give false. The cast needs alarm, AlarmUpdates and
            // User to be non-null.
            return new AlarmViewModel
            {
                Id = alarm.Id,
                AlarmType = alarm.AlarmType,
                Message = alarm.Message,
                TimeStamp = alarm.TimeStamp,
                UserId = alarm.UserId,
                UserName = alarm?.User.ToString(),
                WasTerminated = alarm.WasTerminated,
                WasApproved = alarm.AlarmUpdates.Where(a => a.UpdateType == AlarmUpdateType.Approve).Count() > 0 ? true : false
            };
        }
    }
}
