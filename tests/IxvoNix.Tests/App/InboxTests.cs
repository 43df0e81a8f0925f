/*
 * Puts alarms and updates on the backend through its REST api as one user, then opens them on a
 * phone logged in as another and checks the inbox rows, the details screen, confirming, replying
 * and the full map. RaiseAlarm gives the new alarm's id, which the terminate call and Updates then
 * use to change or read that alarm. After backend calls the tests move to the inbox page before
 * reading it.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxvoNix.Tests.App
{
    /// <summary>Jobs 9 to 13: the inbox, an alarm's details, confirming, replying and the full map; anna raises the alarm, ben receives it.</summary>
    public class InboxTests : PhoneTest
    {
        /// <summary>Raises an active alarm as the user through the REST api, at Hauptstrasse 12 (48.3051, 14.2862); gives its id.</summary>
        private int RaiseAlarm(string user, string message, int type = 0) =>
            (int)JObject.Parse(Backend("POST", "/api/alarms", "{\"UserId\":\"u-" + user + "\",\"AlarmType\":" + type + ",\"Message\":\"" + message
                + "\",\"Location\":{\"Latitude\":48.3051,\"Longitude\":14.2862,\"Address\":\"Hauptstrasse 12, Brookfield\"}}", user))["Id"];

        /// <summary>
        /// Read as anna whatever the alarm's owner, to check what a phone actually sent.
        /// </summary>
        private JArray Updates(int alarmId) => JArray.Parse(Backend("GET", "/api/alarmupdates/alarm/" + alarmId, null, "anna"));

        [Fact]
        public void Job9_InboxListsReceivedAndSentWithTheirIcons()
        {
            LoginToMain("ben");
            Assert.Contains("listViewAlarms ListView 0 rows", Run("page 2"));
            RaiseAlarm("anna", "Help at the gate");
            RaiseAlarm("ben", "Checked out", 1);

            var screen = Run("page 0", "page 2");
            // Each section is a header row and then its alarms: two headers and two alarms make 4
            // rows, Received first; anna's type 0 alarm shows the active_alarm icon, ben's type 1
            // the passive_alarm one.
            Assert.Contains("listViewAlarms ListView 4 rows\n  [0] \"Received\"\n  [1] image active_alarm \"Anna Berg\" \"Help at the gate\"", screen);
            Assert.Contains("[2] \"Sent\"\n  [3] image passive_alarm", screen);
        }

        [Fact]
        public void Job10_DetailsFromTheInboxAndByAlarmId()
        {
            LoginToMain("ben");
            var id = RaiseAlarm("anna", "Help at the gate");
            // Row 1 is the first alarm under the Received header at row 0.
            var screen = Run("page 2", "item listViewAlarms 1");
            Assert.Contains("== AlarmDetailsActivity", screen);
            Assert.Contains("txtUserName TextView \"From Anna Berg\"\ntxtTime TextView", screen);
            Assert.Contains("txtMessage TextView \"Help at the gate\"\ntxtLocation TextView \"Hauptstrasse 12, Brookfield\"\nbtnConfirm Button", screen);

            // Anna ends it; the push's dialog opens the details by "AlarmId": terminated, nothing to confirm.
            Backend("POST", "/api/alarms/terminate/" + id, "{}", "anna");
            // The push's data names the alarm by AlarmId, and dialog 1, its first button, opens
            // that alarm's details.
            screen = Run("back", "push notification {\"Id\":\"n1\",\"Message\":\"closed\"} data {\"DataType\":\"AlarmData\",\"AlarmId\":" + id + ",\"Action\":3}", "dialog 1");
            // A terminated alarm shows its status straight after the message and has no confirm
            // button.
            Assert.Contains("txtMessage TextView \"Help at the gate\"\ntxtStatus TextView \"Alarm terminated\"", screen);
            Assert.DoesNotContain("btnConfirm", screen);
        }

        [Fact]
        public void Job11_ConfirmSendsAnApprovalWithTheDistance()
        {
            LoginToMain("ben");
            var id = RaiseAlarm("anna", "Help at the gate");
            var screen = Run("page 2", "item listViewAlarms 1", "tap btnConfirm", "type txtComment On my way", "tap btnSend");
            // Without a GPS fix the confirmation is refused and no update reaches the backend.
            Assert.Contains("toast \"No location found. Nothing was sent.\"", screen);
            Assert.Empty(Updates(id));

            screen = Run("back", "gps 48.3069 14.2851", "tap btnConfirm", "type txtComment On my way", "tap btnSend");
            Assert.Contains("lvUpdates ListView 1 rows\n  [0] \"From Ben Kraus\"", screen);
            var update = (JObject)Assert.Single(Updates(id));
            Assert.Equal(0, (int)update["UpdateType"]);
            Assert.Equal("On my way", (string)update["Message"]);
            // From Marktplatz 3 to Hauptstrasse 12 is 0.0018° of latitude, about 200 m, and
            // 0.0011° of longitude, about 81 m at 48.3°, so roughly 216 m.
            Assert.InRange((double)update["Location"]["Distance"], 200, 230);
        }

        [Fact]
        public void Job12_ReplyToAnUpdate()
        {
            LoginToMain("anna");
            var id = RaiseAlarm("anna", "Help at the gate");
            Backend("POST", "/api/alarmupdates", "{\"AlarmId\":" + id + ",\"UserId\":\"u-ben\",\"Message\":\"On my way\",\"UpdateType\":0}", "ben");

            var screen = Run("page 2", "item listViewAlarms 1", "item lvUpdates 0", "tap btnSend");
            Assert.Contains("== MessageActivity", screen);
            Assert.Contains("txtMessage TextView \"On my way\"", screen);

            screen = Run("type txtComment Thanks Ben", "tap btnSend");
            Assert.Contains("== AlarmDetailsActivity", screen);
            Assert.Contains("\"On my way\" \"Thanks Ben\"", screen);
            // The reply is stored in the update's Messages, here its single entry.
            Assert.Equal("Thanks Ben", (string)Assert.Single(Updates(id)[0]["Messages"])["Text"]);
        }

        [Fact]
        public void Job13_FullMapMarksTheAlarm()
        {
            LoginToMain("ben");
            RaiseAlarm("anna", "Help at the gate");
            var screen = Run("page 2", "item listViewAlarms 1", "tap txtLocation");
            Assert.Contains("== FullMapActivity", screen);
            // The marker sits on the coordinates RaiseAlarm posted.
            Assert.Contains("map: marker 48.3051,14.2862 \"Location of the alarm\"", screen);
        }
    }
}
