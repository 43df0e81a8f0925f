/*
 * Per-user settings holding a device name, a FlicEventType integer and a BeaconsEnabled switch.
 */
namespace IxvoNix.Core.Models
{
    public class Settings : Entity
    {
        public string UserId { get; set; }
        public User User { get; set; }

        public string DeviceName { get; set; }

        public int FlicEventType { get; set; }
        public bool BeaconsEnabled { get; set; }
    }
}
