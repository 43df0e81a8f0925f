/*
 * Takes anna through the first login's work-week setup to the main screen, then through the
 * permission dialogs, the tabs and their titles, the offline title, each menu screen and back, and
 * finally withdraws her access on the backend. One test holds all steps, each on the phone state
 * the one before left.
 */
using Xunit;

namespace IxvoNix.Tests.App
{
    /// <summary>Job 4: the main screen (MainActivity): tabs, offline title, permission dialogs, menu, withdrawn access.</summary>
    public class MainScreenTests : PhoneTest
    {
        private const string Dialog = "dialog \"Permission needed: Location\"";

        [Fact]
        public void MainScreen_TabsTitles_Permissions_Menu_AndWithdrawnAccess()
        {
            FirstLogin("anna");
            var screen = Run("tap btnFrom", "time 08:00", "tap btnTo", "time 17:00", "tap btnNext", "tap cbMonday", "tap btnFinish");
            // Splitting on the dialog text gives one more part than it occurs, so this asserts two
            // location dialogs on screen.
            Assert.Equal(2, screen.Split(Dialog).Length - 1);
            Assert.Contains("toast \"Permission denied. Some features will not work.\"", Run("dialog 2"));
            Run("dialog 1");
            Assert.Equal(1, Run("restart").Split(Dialog).Length - 1);
            Run("dialog 1");

            Assert.StartsWith("== MainActivity \"Passive alarm\"", Run("page 1"));
            Assert.StartsWith("== MainActivity \"Inbox\"", Run("page 2"));
            Assert.StartsWith("== MainActivity \"Alarm\"", Run("page 0"));
            Assert.StartsWith("== MainActivity \"Offline mode\"", Run("network off", "page 1"));
            Run("network on", "page 0");

            foreach (var (item, screenName) in new[] { ("menuProfile", "Profile"), ("menuTone", "Tone"), ("menuIntegration", "Integration"), ("menuWorkWeek", "Working"), ("menuAbout", "About") })
            {
                Assert.StartsWith("== " + screenName + "Activity", Run("menu " + item));
                Assert.StartsWith("== MainActivity \"Alarm\"", Run("menu home"));
            }

            Backend("POST", "/operator/access/u-anna/withdraw");
            Assert.StartsWith("== LoginActivity", Run("restart"));
        }
    }
}
