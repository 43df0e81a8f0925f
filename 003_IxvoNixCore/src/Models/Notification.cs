/*
 * Describes notifications about alarms and scheduled triggers. Notification carries text, optional
 * alarm and update ids, the acting user, an action, optional coordinates and tags. The push
 * payload classes share a DataType string. TriggerData describes a trigger for one week, and
 * AlarmData repeats Notification's fields except Id and Message.
 */
using IxvoNix.Core.Models.Enums;
using System;
using System.Collections.Generic;

namespace IxvoNix.Core.Models
{
    public class Notification
    {
        /// <summary>
        /// A string id, unlike the integer ids of models, because Notification does not derive from
        /// Entity.
        /// </summary>
        public string Id { get; set; }
        public string Message { get; set; }
        public int? AlarmId { get; set; }
        public int? AlarmUpdateId { get; set; }
        public DateTime TimeDate { get; set; }
        public string UserName { get; set; }
        public string UserId { get; set; }
        public ActionType Action { get; set; }

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        public List<string> Tags { get; set; }
    }

    public class PushNotificationData
    {
        /// <summary>
        /// No constructor in these classes sets it, so whoever builds a payload must assign it.
        /// </summary>
        public string DataType { get; set; }
    }

    public class TriggerData : PushNotificationData
    {
        public string UserTag { get; set; }
        public int TriggerId { get; set; }
        public int Week { get; set; }
        public DateTime TriggeredAt { get; set; }
        public string Data { get; set; }
    }

    public class AlarmData : PushNotificationData
    {
        public int? AlarmId { get; set; }
        public int? AlarmUpdateId { get; set; }
        public DateTime TimeDate { get; set; }
        public string UserName { get; set; }
        public string UserId { get; set; }
        public ActionType Action { get; set; }

        public double? Latitude { get; set; }
        public double? Longitude { get; set; }

        public List<string> Tags { get; set; }
    }
}
