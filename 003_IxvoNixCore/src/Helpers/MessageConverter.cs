/*
 * Reads the JSON's MessageType field first and then deserializes into the matching message class,
 * so callers can branch on the runtime type of the result.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxvoNix.Core.Models.Communication;
using System;

namespace IxvoNix.Core.Helpers
{
    public static class MessageConverter
    {
        /// <summary>
        /// Gives the MessageBase subclass that the message's MessageType names; a MessageBase for
        /// any other type.
        /// </summary>
        public static MessageBase DeserializeMessage(string message)
        {
            // The field name is matched ignoring case; a missing field gives null and falls to the
            // default branch. Text that isn't a JSON object makes Parse throw.
            var messageType = (string)JObject.Parse(message).GetValue("MessageType", StringComparison.OrdinalIgnoreCase);
            switch (messageType)
            {
                // The type values themselves are compared exactly, including case.
                case "UpdateHubMessage":
                    return JsonConvert.DeserializeObject<UpdateHubMessage>(message);
                case "UpdateTwilioMessage":
                    return JsonConvert.DeserializeObject<UpdateTwilioMessage>(message);
                default:
                    return JsonConvert.DeserializeObject<MessageBase>(message);
            }
        }
    }
}
