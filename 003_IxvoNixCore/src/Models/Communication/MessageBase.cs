/*
 * Messages share an id, a timestamp and a type string. Each subclass constructor sets that string
 * to its own class name, so receivers can tell the kinds apart by MessageType.
 */
using System;

namespace IxvoNix.Core.Models.Communication
{
    public class MessageBase
    {
        public Guid Id { get; set; }
        public DateTime TimeStamp { get; set; }
        public string MessageType { get; set; }
    }

    public class UpdateHubMessage : MessageBase
    {
        public UpdateHubMessage()
        {
            MessageType = "UpdateHubMessage";
        }

        public string HubName { get; set; }
        public string HubConnection { get; set; }
    }

    public class UpdateTwilioMessage : MessageBase
    {
        public UpdateTwilioMessage()
        {
            MessageType = "UpdateTwilioMessage";
        }

        public string PhoneNumber { get; set; }
    }
}
