/*
 * Tests the profile screen reached from the main menu: the user's details, the change-password
 * form, and the logout and switch-service buttons. Password changes are checked on the backend
 * through ServerAccepts, so a form that only looks successful can't pass. Field validation is read
 * from the dumped screen one view line at a time through Line, which looks for the red tint.
 */
using System.Linq;
using Xunit;

namespace IxvoNix.Tests.App
{
    /// <summary>Job 14: the profile screen, opened from the main screen's menu.</summary>
    public class ProfileTests : PhoneTest
    {
        /// <summary>
        /// The tint that appears on a field's screen line when its input is rejected.
        /// </summary>
        private const string Red = "tint #8b0000";

        /// <summary>
        /// Matches the view id followed by a space, so an id that is only the prefix of a longer id
        /// doesn't match. First throws if the view is not on the screen at all.
        /// </summary>
        private static string Line(string screen, string id) => screen.Split('\n').First(l => l.StartsWith(id + " "));

        /// <summary>
        /// Asks the token route directly, without a user token. Only a successful login answer
        /// contains access_token.
        /// </summary>
        private bool ServerAccepts(string password) =>
            Backend("POST", "/api/jwt", "{\"username\":\"anna@ixvonix.test\",\"password\":\"" + password + "\"}").Contains("access_token");

        [Fact]
        public void Profile_ShowsUser_ChangesPassword_LogsOut_AndSwitchesService()
        {
            LoginToMain("anna");
            var screen = Run("menu menuProfile");
            Assert.Contains("txtName TextView \"Anna Berg\"", screen);
            Assert.Contains("txtEmail TextView \"anna@ixvonix.test\"", screen);

            screen = Run("tap btnChangePassword", "type txtCurrentPassword anna123", "type txtNewPassword secret9", "type txtRepeatePassword secret9", "tap btnChange");
            Assert.DoesNotContain("txtCurrentPassword", screen);
            Assert.True(ServerAccepts("secret9"));
            Assert.False(ServerAccepts("anna123"));

            // Both logout and a restart land on LoginActivity, so the logout persists. The login
            // that follows must use the new password.
            Assert.StartsWith("== LoginActivity", Run("tap btnLogout"));
            Assert.StartsWith("== LoginActivity", Run("restart"));
            Assert.StartsWith("== MainActivity", Run("type editTextUsername anna@ixvonix.test", "type editTextPassword secret9", "tap btnLogin"));

            // Switch service returns to the first-login screen, and that screen also persists
            // across a restart.
            Assert.StartsWith("== LoginFirstActivity", Run("menu menuProfile", "tap btnSwitchService"));
            Assert.StartsWith("== LoginFirstActivity", Run("restart"));
        }

        [Fact]
        public void ChangePassword_EmptyMismatchedOrWrongCurrent_TurnsFieldsRed_AndChangesNothing()
        {
            LoginToMain("anna");
            var screen = Run("menu menuProfile", "tap btnChangePassword", "tap btnChange");
            Assert.Contains(Red, Line(screen, "txtCurrentPassword"));
            Assert.Contains(Red, Line(screen, "txtNewPassword"));

            // Only the repeat field differs here, so only its line turns red.
            screen = Run("type txtCurrentPassword anna123", "type txtNewPassword secret9", "type txtRepeatePassword secret8", "tap btnChange");
            Assert.DoesNotContain(Red, Line(screen, "txtCurrentPassword"));
            Assert.DoesNotContain(Red, Line(screen, "txtNewPassword"));
            Assert.Contains(Red, Line(screen, "txtRepeatePassword"));

            // The repeat field is retyped to match the new password. A red current-password field
            // therefore comes from the wrong current password alone.
            screen = Run("type txtCurrentPassword wrong", "type txtRepeatePassword secret9", "tap btnChange");
            Assert.Contains(Red, Line(screen, "txtCurrentPassword"));
            Assert.DoesNotContain(Red, Line(screen, "txtRepeatePassword"));

            // None of the three rejected attempts changed the password stored on the server.
            Assert.True(ServerAccepts("anna123"));
            Assert.False(ServerAccepts("secret9"));
        }
    }
}
