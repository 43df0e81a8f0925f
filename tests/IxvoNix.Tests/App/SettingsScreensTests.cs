/*
 * Tests three menu screens. The tone settings must persist on save and stay unchanged on cancel.
 * The integration screen creates the user's settings record on the first save and updates that
 * same record later. The about screen shows the build details and opens the documentation. The
 * integration checks go both ways: the test reads through the REST api what the app wrote, then
 * changes the record on the server and checks that the screen loads the new values.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxvoNix.Tests.App
{
    /// <summary>Jobs 15, 16 and 17: the tone, integration and about screens, opened from the main screen's menu.</summary>
    public class SettingsScreensTests : PhoneTest
    {
        [Fact]
        public void Tone_KeepsSwitchesAndPickedTone_CancelKeepsOldValues()
        {
            LoginToMain("anna");
            // One tap here leaves Vibration unchecked after saving, so it starts out checked.
            var screen = Run("menu menuTone", "tap sVibration", "tap btnTone");
            Assert.Contains("picker android.intent.action.RINGTONE_PICKER: 0 Default | 1 Beacon | 2 Chime | 3 Siren", screen);
            Assert.Contains("btnTone Button \"Chime\"", Run("pick 2"));

            screen = Run("tap btnSave", "menu menuTone");
            Assert.Contains("sVibration Switch \"Vibration\" [unchecked]", screen);
            Assert.Contains("btnTone Button \"Chime\"", screen);

            // Every change in this run is followed by Cancel, including pick 9, which lies past
            // the four listed tones. The screen must therefore show the saved values again.
            screen = Run("tap sSound", "tap sVibration", "tap btnTone", "pick 9", "tap btnCancel", "menu menuTone");
            Assert.Contains("sVibration Switch \"Vibration\" [unchecked]", screen);
            Assert.Contains("sSound Switch \"Sound\" [checked]", screen);
            Assert.Contains("btnTone Button \"Chime\"", screen);
        }

        [Fact]
        public void Integration_ShowsServerSettings_CreatesThenUpdates_AndSwitchesScanning()
        {
            LoginToMain("anna");
            var screen = Run("menu menuIntegration", "select spTriggerType 1", "type etDeviceName Flic A", "tap beaconsEnabled", "tap btnIntegrationSave");
            Assert.Contains("notification 0 \"Beacon scanning\" \"Looking for beacons nearby.\" [ongoing]", screen);
            // Reads the record by user id with anna's token. Its Id is reused below to show that
            // the later save updates the record instead of creating a new one.
            var created = JObject.Parse(Backend("GET", "/api/settings/user/u-anna", null, "anna"));
            // Spinner position 1 is stored as FlicEventType 1.
            Assert.Equal(("Flic A", 1, true), ((string)created["DeviceName"], (int)created["FlicEventType"], (bool)created["BeaconsEnabled"]));

            created["DeviceName"] = "Flic B";
            // Event type 2 is shown as "Hold" when the screen reloads.
            created["FlicEventType"] = 2;
            Backend("PUT", "/api/settings/" + created["Id"], created.ToString(), "anna");
            screen = Run("menu menuIntegration");
            Assert.Contains("spTriggerType Spinner \"Hold\"", screen);
            Assert.Contains("etDeviceName EditText \"Flic B\"", screen);
            Assert.Contains("beaconsEnabled Switch \"Beacons\" [checked]", screen);

            // Turning beacons off and saving removes the ongoing scanning notification.
            Assert.DoesNotContain("Beacon scanning", Run("tap beaconsEnabled", "tap btnIntegrationSave"));
            var updated = JObject.Parse(Backend("GET", "/api/settings/user/u-anna", null, "anna"));
            // The Id is the same before and after this save, so the save updated the existing
            // record.
            Assert.Equal(((int)created["Id"], "Flic B", false), ((int)updated["Id"], (string)updated["DeviceName"], (bool)updated["BeaconsEnabled"]));
        }

        [Fact]
        public void About_ShowsBuildAndDate_AndOpensDocumentation()
        {
            LoginToMain("anna");
            var screen = Run("menu menuAbout");
            Assert.Contains("txtBuild TextView \"Build 1.3.3\"", screen);
            Assert.Contains("txtReleaseDate TextView \"Release date: 07.01.2020\"", screen);
            Assert.Contains("intent android.intent.action.VIEW https://www.product-docs.example", Run("tap txtDocumentation"));
        }
    }
}
