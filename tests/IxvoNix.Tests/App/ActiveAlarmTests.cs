/*
 * Drives an emulated phone logged in as anna with command strings through Run and Until, then
 * checks both the returned screen dump and anna's alarms as the backend's REST api gives them.
 * Alarm and Confirm share that list: Alarm takes its last entry, so Confirm posts to the newest
 * alarm and needs one raised first. Confirmations come from other users with back-dated
 * timestamps, and each test switches pages or restarts before looking for them on screen.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxvoNix.Tests.App
{
    /// <summary>
    /// The active alarm (jobs 5 and 6): the alarm button, the last contact of the responders and
    /// its details, and the SMS sent in its place when offline.
    /// </summary>
    public class ActiveAlarmTests : PhoneTest
    {
        /// <summary>The app's statics outlive the earlier phones of the test run: a new install has no alarm running.</summary>
        public ActiveAlarmTests()
        {
            IxvoNix.Android.UpdateUIEventHelper.WasTriggered = false;
        }

        /// <summary>
        /// On an empty list Last is null, so a caller that indexes the result needs at least one
        /// alarm to exist.
        /// </summary>
        JObject Alarm() => (JObject)JArray.Parse(Backend("GET", "/api/alarms/user/u-anna", null, "anna")).Last;

        /// <summary>A responder confirms the alarm through the REST api, minutesAgo before now.</summary>
        void Confirm(string user, int minutesAgo, string message)
        {
            // The message is pasted into the JSON unescaped; the timestamp is UTC now minus
            // minutesAgo in round-trip format, so 150 gives 2 hours 30 minutes before now.
            Backend("POST", "/api/alarmupdates", "{\"AlarmId\":" + Alarm()["Id"] + ",\"UserId\":\"u-" + user + "\",\"UpdateType\":0,\"Message\":\"" + message
                + "\",\"TimeStamp\":\"" + DateTime.UtcNow.AddMinutes(-minutesAgo).ToString("o") + "\",\"Location\":{\"Latitude\":48.31,\"Longitude\":14.29}}", user);
        }

        [Fact]
        public void AlarmButtonRaisesShowsTheLastContactAndTerminates()
        {
            LoginToMain("anna");
            var screen = Run("gps 48.3051 14.2862", "tap BtnAlarm");
            Assert.Contains("LayoutActiveAlarm LinearLayout background #d32f2f", screen);
            Assert.Contains("BtnAlarm ImageButton image ic_stop", screen);
            var alarm = Alarm();
            Assert.Equal(48.3051, (double)alarm["Location"]["Latitude"]);
            // The address is the stub geocoder's nearest entry as street, number and postal code,
            // not its FeatureName with the town.
            Assert.Equal("Hauptstrasse 12, 4020", (string)alarm["Location"]["Address"]);

            Confirm("ben", 150, "Later");
            Run("page 1", "page 0");
            Until("TvTime TextView \"2 hours 30 minutes ago\"");
            // Carl's update is the newest at 0 minutes though Ben's is posted after it, so the
            // last contact goes by timestamp, not by posting order.
            Confirm("carl", 0, "Coming too");
            Confirm("ben", 5, "On my way");
            Run("page 1", "page 0");
            Until("TvMessage TextView \"Last contact: Carl Vogt\"");
            // The running alarm and its last contact come back after a restart.
            Run("restart");
            screen = Until("TvMessage TextView \"Last contact: Carl Vogt\"");
            Assert.Contains("BtnAlarm ImageButton image ic_stop", screen);
            Assert.Contains("TvAlarmNotif TextView \"Alarm activated\"", screen);

            // A second tap terminates the alarm: the idle colour and alert icon return and the
            // last-contact message goes.
            screen = Run("tap BtnAlarm");
            Assert.Contains("LayoutActiveAlarm LinearLayout background #10a0a2", screen);
            Assert.Contains("BtnAlarm ImageButton image ic_alert", screen);
            Assert.DoesNotContain("TvMessage", screen);
            Assert.True((bool)Alarm()["WasTerminated"]);
        }

        [Fact]
        public void LastContactOpensItsDetailsWithCallSmsAndMaps()
        {
            LoginToMain("anna");
            Run("gps 48.3051 14.2862", "tap BtnAlarm");
            Confirm("ben", 0, "On my way");
            Run("page 1", "page 0");
            Until("Last contact: Ben Kraus");
            Run("tap TvNotificationOverlay");
            // The details centre on the update's location, 48.31,14.29 from Confirm, not on anna's
            // fix.
            var screen = Until("map: marker 48.31,14.29 \"Location of the alarm\"; camera 48.31,14.29 zoom 15");
            Assert.Contains("txtMessage TextView \"On my way\"", screen);
            Assert.Contains("txtTime TextView \"Just now\"", screen);
            Assert.Contains("txtAcceptedBy TextView \"Accepted by Ben Kraus\"", screen);
            Assert.Contains("txtETA TextView \"The arrival time cannot be calculated.\"", screen);
            Assert.Contains("intent android.intent.action.DIAL tel:+4915100000002", Run("tap btnCall"));
            Assert.Contains("intent android.intent.action.SENDTO smsto:+4915100000002", Run("tap btnMessage"));
            // A tap on the map at another point still gives directions to the update's location.
            Assert.Contains("intent android.intent.action.VIEW http://maps.google.com/maps/?daddr=48.31,14.29&directionsmode=driving&z=15&t=s", Run("map 48.3 14.28"));
        }

        [Fact]
        public void OfflineTheAlarmGoesAsSmsAndWithoutGpsWithoutALocation()
        {
            LoginToMain("anna");
            var screen = Run("gps 48.3051 14.2862", "network off", "tap BtnAlarm");
            // Offline the alarm goes by SMS as "Alarm triggered;latitude;longitude" and the
            // backend gets none.
            Assert.Contains("intent android.intent.action.SENDTO smsto:+4915100009999 sms_body=Alarm triggered;48.3051;14.2862", screen);
            Assert.Contains("BtnAlarm ImageButton image ic_alert", screen);
            Assert.Empty(JArray.Parse(Backend("GET", "/api/alarms/user/u-anna", null, "anna")));

            // Without a fix the alarm is still raised online, with a warning toast and a null
            // Location.
            screen = Run("network on", "gps off", "tap BtnAlarm");
            Assert.Contains("toast \"Your location could not be found.\"", screen);
            Assert.Contains("BtnAlarm ImageButton image ic_stop", screen);
            Assert.Equal(JTokenType.Null, Alarm()["Location"].Type);
            Run("tap BtnAlarm");
        }
    }
}
