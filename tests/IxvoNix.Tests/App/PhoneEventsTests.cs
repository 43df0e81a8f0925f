/*
 * Feeds the phone events from outside the app, such as push messages, broadcasts, Flic presses,
 * beacon sightings and operator changes to the push hub and the SMS number, and checks the screen
 * dump, the backend and the app's statics. Besides the base class's helpers it adds Count, for
 * plain-text occurrences in a dump, and an Until that polls any condition rather than the screen.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using IxvoNix.Core.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxvoNix.Tests.App
{
    /// <summary>
    /// The phone's events (jobs 19 to 23): push messages, the start/stop broadcast, the Flic
    /// button, beacons and the configuration hub.
    /// </summary>
    public class PhoneEventsTests : PhoneTest
    {
        /// <summary>
        /// Used for every beacon sighting here and for the backend's beacon lookup.
        /// </summary>
        const string Uuid = "2f234454-cf6d-4a0f-adf2-f4911ba9ffa6";

        /// <summary>The app's statics outlive the earlier phones of the test run: a new install has no alarm running and has seen no beacon.</summary>
        public PhoneEventsTests()
        {
            IxvoNix.Android.UpdateUIEventHelper.WasTriggered = false;
            GlobalBeacon.Closest = null;
        }

        /// <summary>
        /// Escaping makes brackets and quotes match literally; the count is of non-overlapping
        /// hits.
        /// </summary>
        static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

        /// <summary>Waits for what the app does off the UI thread (the hub's messages, registrations in a task).</summary>
        void Until(Func<bool> done)
        {
            bool ok = false;
            // done() runs before each sleep and its last result stays in ok: up to 100 checks 200
            // ms apart, about 20 seconds, then the assertion fails showing the current screen.
            for (int i = 0; i < 100 && !(ok = done()); i++)
                Thread.Sleep(200);
            Assert.True(ok, Phone.Screen());
        }

        [Fact]
        public void PushMessagesShowAlarmsAndRegisterTheTriggersTags()
        {
            LoginToMain("anna");
            var id = JObject.Parse(Backend("POST", "/api/alarms", "{\"AlarmType\":0,\"Message\":\"Ben needs help\",\"UserId\":\"u-ben\"}", "ben"))["Id"];
            var alarm = "push alarm {\"Id\":\"n1\",\"AlarmId\":" + id + ",\"UserId\":\"u-ben\",\"Action\":0,\"Message\":\"Ben needs help\"}";
            // The same push twice, with the same Id and AlarmId, brings a single dialog.
            var screen = Run(alarm, alarm);
            Assert.Equal(1, Count(screen, "dialog \"IxvoNix\" \"Ben needs help\" [1 Details] [2 OK]"));
            Assert.Contains("notification 100 \"IxvoNix\" \"A new alarm was raised. Tap to see it.\"", screen);
            Assert.Contains("txtMessage TextView \"Ben needs help\"", Run("dialog 1"));

            // A push whose UserId is anna's own shows nothing.
            Assert.DoesNotContain("Own alarm", Run("back", "push alarm {\"Id\":\"n2\",\"AlarmId\":" + id + ",\"UserId\":\"u-anna\",\"Action\":0,\"Message\":\"Own alarm\"}"));
            // A new token and a stop trigger: confirming the dialog renews the hub registration
            // under tok-2 without the nightshift tag.
            screen = Run("token tok-2", "push notification {\"Id\":\"p1\",\"Message\":\"Stop\"} data {\"DataType\":\"TriggerData\",\"Data\":\"stop\"}");
            Assert.Contains("dialog \"Work schedule\" \"Your working time has ended. Stop following alarms?\" [1 OK] [2 No]", screen);
            Run("dialog 1");
            // The hub line gives hub name, token and tags; the start trigger below adds nightshift
            // back in front of anna.
            Until(() => Phone.Screen().Contains("hub ixvonix-hub tok-2 [anna]"));
            Run("push notification {\"Id\":\"p2\",\"Message\":\"Start\"} data {\"DataType\":\"TriggerData\",\"Data\":\"start\"}", "dialog 1");
            Until(() => Phone.Screen().Contains("hub ixvonix-hub tok-2 [nightshift, anna]"));

            screen = Run("push notification {\"Id\":\"p3\",\"Message\":\"Ben raised an alarm\"} data {\"DataType\":\"AlarmData\",\"AlarmId\":" + id + ",\"UserId\":\"u-ben\",\"Action\":0}");
            // The AlarmData form of a push brings the same dialog as the alarm form.
            Assert.Contains("dialog \"IxvoNix\" \"Ben raised an alarm\" [1 Details] [2 OK]", screen);
        }

        [Fact]
        public void StartStopBroadcastBringsTheMainScreenForwardOrPostsANotification()
        {
            LoginToMain("anna");
            Assert.Contains("== NewPassiveActivity", Run("page 1", "tap btnPassiveAlarm"));
            // With the app in front a start broadcast brings MainActivity forward and posts no
            // notification.
            Assert.Contains("== MainActivity", Run("broadcast StartStopReceiver message=Starting id=7 type=start"));
            Assert.DoesNotContain("notification 7", Run("screen"));
            var screen = Run("back", "broadcast StartStopReceiver message=Ending id=8 type=stop");
            Assert.Contains("== home screen ==", screen);
            // With the app sent back, the stop broadcast posts notification 8 with its message as
            // text and its id as number.
            Assert.Contains("notification 8 \"Start / Stop Notification\" \"Ending\"", screen);
        }

        [Fact]
        public void FlicPressAndDoubleClickRaiseAnAlarmWithThePosition()
        {
            LoginToMain("anna");
            // In the default trigger mode one press, down then up, raises an alarm with the
            // current fix.
            var screen = Run("gps 48.3051 14.2862", "flic down", "flic up");
            Assert.Contains("BtnAlarm ImageButton image ic_stop", screen);
            var alarm = JArray.Parse(Backend("GET", "/api/alarms/user/u-anna", null, "anna")).Single();
            Assert.Equal(48.3051, (double)alarm["Location"]["Latitude"]);
            Run("tap BtnAlarm", "menu menuIntegration", "select spTriggerType 1", "tap btnIntegrationSave", "flic down", "flic up");
            // With trigger type 1 the second press of a quick pair raises the alarm, the second in
            // all.
            Assert.Contains("BtnAlarm ImageButton image ic_stop", Run("flic down", "flic up"));
            Assert.Equal(2, JArray.Parse(Backend("GET", "/api/alarms/user/u-anna", null, "anna")).Count);
            Run("tap BtnAlarm");
        }

        [Fact]
        public void FlicHoldRaisesOnlyForALongPressAndNotWhileAnAlarmRuns()
        {
            LoginToMain("anna");
            // Trigger type 2 needs a hold: a quick press raises nothing.
            Run("menu menuIntegration", "select spTriggerType 2", "tap btnIntegrationSave", "flic down", "flic up");
            Assert.Empty(JArray.Parse(Backend("GET", "/api/alarms/user/u-anna", null, "anna")));
            Run("flic down");
            Thread.Sleep(1100);
            // A 1.1 second hold raises the alarm on release.
            Assert.Contains("BtnAlarm ImageButton image ic_stop", Run("flic up"));
            Run("flic down");
            Thread.Sleep(1100);
            Run("flic up");
            // A second hold while the alarm runs adds no alarm.
            Assert.Single(JArray.Parse(Backend("GET", "/api/alarms/user/u-anna", null, "anna")));
            Run("tap BtnAlarm");
        }

        [Fact]
        public void BeaconsInRangeGoWithTheAlarmUntilSwitchedOff()
        {
            LoginToMain("anna");
            var screen = Run("menu menuIntegration", "tap beaconsEnabled", "tap btnIntegrationSave");
            Assert.Contains("notification 0 \"Beacon scanning\" \"Looking for beacons nearby.\" [ongoing]", screen);
            Run("beacon " + Uuid + " 1 2 3.5 " + Uuid + " 1 3 0.8", "tap BtnAlarm");
            var alarm = JArray.Parse(Backend("GET", "/api/alarms/user/u-anna", null, "anna")).Single();
            // Two sightings with id2 1: id3 2 given 3.5 and id3 3 given 0.8; the alarm is linked
            // to id3 3.
            Assert.Equal(alarm["Id"], JObject.Parse(Backend("GET", "/api/alarmbeacons?id1=" + Uuid + "&id2=1&id3=3", null, "anna"))["AlarmId"]);
            Run("tap BtnAlarm", "beacon");
            // Ending the alarm and an empty scan clear the closest beacon.
            Assert.Null(GlobalBeacon.Closest);
            Assert.DoesNotContain("The nearest beacon has changed.", Run("tap BtnAlarm"));
            Run("tap BtnAlarm");
            // Switching beacons off ends the ongoing scan notification, and later sightings are
            // ignored.
            screen = Run("menu menuIntegration", "tap beaconsEnabled", "tap btnIntegrationSave", "beacon " + Uuid + " 1 2 3.5");
            Assert.DoesNotContain("notification 0", screen);
            Assert.Null(GlobalBeacon.Closest);
        }

        [Fact]
        public void HubUpdatesRenewThePushRegistrationAndTheSmsNumber()
        {
            LoginToMain("anna");
            // The condition itself posts the hub config again on each try, until the dump has a
            // registration on hub-2 with an fcm- token and both tags.
            Until(() => Backend("POST", "/operator/hub", "{\"HubName\":\"hub-2\",\"HubConnection\":\"Endpoint=sb://hub-2.test/\"}") != null
                && Regex.IsMatch(Phone.Screen(), "^hub hub-2 fcm-\\w+ \\[nightshift, anna\\]$", RegexOptions.Multiline));
            Assert.DoesNotContain("hub ixvonix-hub", Phone.Screen());
            Assert.Equal("Endpoint=sb://hub-2.test/", SettingsHelper.HubConnection);
            Backend("POST", "/operator/twilio", "{\"PhoneNumber\":\"+4915100008888\"}");
            // The SMS number arrives off the UI thread, so the setting is polled; offline the
            // alarm SMS then goes to it.
            Until(() => SettingsHelper.TwlioNumber == "+4915100008888");
            Assert.Contains("intent android.intent.action.SENDTO smsto:+4915100008888", Run("network off", "tap BtnAlarm"));
        }
    }
}
