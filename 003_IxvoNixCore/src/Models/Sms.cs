/*
 * Text message payload of user id, phone number and message body, without an id.
 */
namespace IxvoNix.Core.Models
{
    public class Sms
    {
        public string UserId { get; set; }
        public string Number { get; set; }
        public string Message { get; set; }
    }
}
