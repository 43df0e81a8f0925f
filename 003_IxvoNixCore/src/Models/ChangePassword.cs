/*
 * Carries a user's current and new password for a password change.
 */
namespace IxvoNix.Core.Models
{
    public class ChangePassword
    {
        public string UserId { get; set; }
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
    }
}
