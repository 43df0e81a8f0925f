/*
 * Walks the two login screens through their error cases and a successful login, then checks what a
 * first login leaves: the server address in the settings, a local database file for the user and a
 * device and settings record on the backend. FirstLogin and LoginToMain do the full first login;
 * switching service or logging out brings the tests back to a login screen.
 */
using System.IO;
using IxvoNix.Core.Helpers;
using Xunit;

namespace IxvoNix.Tests.App
{
    /// <summary>Jobs 1 and 2: the first login (LoginFirstActivity) and the launcher's login (LoginActivity).</summary>
    public class LoginTests : PhoneTest
    {
        /// <summary>
        /// The newline right after the label matters: a disabled button is dumped with "
        /// [disabled]" after it, so this only matches an enabled one.
        /// </summary>
        private const string Enabled = "first_btnLogin Button \"Login\"\n";

        [Fact]
        public void FirstLogin_EachError_ShowsItsText_AndReenablesTheButton()
        {
            // Each step fills in just enough to get past the previous error: server address,
            // reachability, email and password, then the credentials.
            var screen = Run("tap first_btnLogin");
            Assert.Contains("first_errorTxt TextView \"Please enter the server address.\"", screen);
            Assert.Contains(Enabled, screen);

            screen = Run("type first_txtService http://127.0.0.1:1", "tap first_btnLogin");
            Assert.Contains("first_errorTxt TextView \"The server cannot be reached.\"", screen);
            Assert.Contains(Enabled, screen);

            screen = Run("type first_txtService " + Server, "type first_txtUsername anna@ixvonix.test", "tap first_btnLogin");
            Assert.Contains("first_errorTxt TextView \"Please enter email and password.\"", screen);
            Assert.Contains(Enabled, screen);

            screen = Run("type first_txtPassword wrong", "tap first_btnLogin");
            Assert.Contains("first_errorTxt TextView \"Email or password is not correct.\"", screen);
            Assert.Contains(Enabled, screen);
            // A failed first login leaves nothing that lets a restart skip this screen.
            Assert.StartsWith("== LoginFirstActivity", Run("restart"));
        }

        [Fact]
        public void FirstLogin_PreparesThePhoneAndServer_ThenAgainKeepsWhatTheServerHas()
        {
            LoginToMain("carl");
            // SettingsHelper is read in the test's own process, where the app's statics live.
            Assert.Equal(Server, SettingsHelper.WebService);
            // The database file is named after the user's email, in the phone's Documents folder.
            Assert.True(File.Exists(Path.Combine(Phone.DataFolder, "Documents", "IxvoNix_LocalDatbase_carl@ixvonix.test.db")));
            var device = Backend("GET", "/api/devices/user/u-carl", user: "carl");
            var settings = Backend("GET", "/api/settings/user/u-carl", user: "carl");
            Assert.Contains("\"Name\":\"Carl Vogt's device\"", device);
            Assert.Contains("\"UserId\":\"u-carl\"", settings);

            // Switch service, then the same user again: this week's plan opens the main screen, no second device or settings.
            Run("menu menuProfile", "tap btnSwitchService");
            Assert.StartsWith("== MainActivity", FirstLogin("carl"));
            // Equal full responses show that no device or settings were added or changed.
            Assert.Equal(device, Backend("GET", "/api/devices/user/u-carl", user: "carl"));
            Assert.Equal(settings, Backend("GET", "/api/settings/user/u-carl", user: "carl"));
        }

        [Fact]
        public void Login_Redirects_ShowsErrors_HidesKeyboardOnSwipe_AndOpensMain()
        {
            Assert.StartsWith("== LoginFirstActivity", Phone.Screen());
            FirstLogin("carl");
            // After a first login a restart goes straight to the main screen; after logout it goes
            // to LoginActivity.
            Assert.StartsWith("== MainActivity", Run("restart"));
            Run("menu menuProfile", "tap btnLogout");

            Assert.StartsWith("== LoginActivity", Run("restart"));
            Assert.Contains("textViewError TextView \"Please enter email and password.\"", Run("tap btnLogin"));
            Assert.Contains("keyboard shown", Run("type editTextUsername carl@ixvonix.test"));
            Assert.DoesNotContain("keyboard shown", Run("swipe down"));
            var screen = Run("type editTextPassword wrong", "tap btnLogin");
            Assert.Contains("textViewError TextView \"Email or password is not correct.\"", screen);
            Assert.Contains("btnLogin Button \"Login\"\n", screen);

            screen = Run("type editTextPassword carl123", "tap btnLogin");
            Assert.StartsWith("== MainActivity", screen);
            // The selected tab, Alarm, is the one in brackets.
            Assert.Contains("tabs TabLayout [Alarm] Passive alarm Inbox", screen);
        }
    }
}
