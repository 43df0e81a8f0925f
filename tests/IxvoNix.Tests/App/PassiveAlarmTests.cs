/*
 * Starts passive alarms from the passive tab or posts one to the backend, then follows the
 * countdown, the reminder the phone schedules and the server's side of the same alarm. Reminder is
 * a regex for the scheduled reminder's line in the screen dump, so a test can tell whether one is
 * pending, and Active gives anna's active passive alarm from the backend, an empty body meaning
 * none. Operator calls move the server's clock forward, either to make a posted alarm due or to
 * let the phone's token expire.
 */
using System;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxvoNix.Tests.App
{
    /// <summary>
    /// The passive alarm (job 7): a timed check-in started from the passive tab, its countdown and
    /// reminder, cancelled by the user or fired by the server.
    /// </summary>
    public class PassiveAlarmTests : PhoneTest
    {
        /// <summary>
        /// The \d groups stand for the scheduled time and the line stops at alarmid=, so any id
        /// matches.
        /// </summary>
        const string Reminder = "alarm \\d\\d:\\d\\d:\\d\\d PassiveAlarmReceiver message=Please check in, or the alarm goes off in 30 seconds. title=Your passive alarm will be activated action=PassiveTrigger alarmid=";

        string Active() => Backend("GET", "/api/passivealarms/getactive/u-anna", null, "anna");

        [Fact]
        public void StartedPassiveAlarmCountsDownAndTheTimerCancelsIt()
        {
            LoginToMain("anna");
            Run("gps off", "page 1", "tap btnPassiveAlarm", "tap btnDuration", "time 00:01");
            var screen = Run("tap btnContinue");
            Assert.Contains("== NewPassiveActivity", screen);
            // Without a GPS fix Continue still opens the new-alarm screen, but no line of the dump
            // may start with "error ".
            Assert.DoesNotMatch("(?m)^error ", screen);
            Run("back", "gps 48.3051 14.2862", "tap btnPassiveAlarm");
            Assert.Contains("== NewPassiveActivity", Run("tap btnContinue"));
            screen = Run("tap btnDuration", "time 00:01", "type txtComment Checking the cellar", "tap btnContinue");
            // time 00:01 is one minute, shown as "0 h 1 min"; the address is the nearest stub
            // entry's street, number and postal code.
            Assert.Contains("textViewDuration TextView \"0 h 1 min\"", screen);
            Assert.Contains("textViewLocation TextView \"Hauptstrasse 12, 4020\"", screen);
            Assert.Contains("textViewComment TextView \"Checking the cellar\"", screen);

            screen = Run("tap imageButtonStartPassiveAlarm");
            Assert.Contains("== MainActivity \"Passive alarm\"", screen);
            Assert.Matches(Reminder, screen);
            var active = JObject.Parse(Active());
            Assert.Equal("Checking the cellar", (string)active["Message"]);
            Assert.Equal(48.3051, (double)active["Location"]["Latitude"]);
            // Only the prefix is matched, so any remaining time from 00:00:59 down to 00:00:50
            // passes.
            Until("tvTimer TextView \"Remaining time: 00:00:5");

            Assert.Contains("dialog \"Cancel passive alarm\"", Run("tap tvTimer"));
            screen = Run("dialog 1");
            // Confirming the cancel removes the timer, enables the button again (nothing between
            // its image and the newline), drops the reminder and ends the backend's alarm.
            Assert.DoesNotContain("tvTimer", screen);
            Assert.Contains("btnPassiveAlarm ImageButton image micromidebexpassive_fixedWhitev5\n", screen);
            Assert.DoesNotMatch(Reminder, screen);
            Assert.Equal("", Active());

            // A day later on the server the phone's token has expired: the start is refused and its screen stays.
            Backend("POST", "/operator/clock/advance/2880");
            screen = Run("tap btnPassiveAlarm", "tap btnDuration", "time 00:01", "tap btnContinue", "tap imageButtonStartPassiveAlarm");
            Assert.Contains("== DetailsPassiveAlarmActivity", screen);
            // The refused start leaves the details screen open with no error line and no reminder
            // scheduled.
            Assert.DoesNotMatch("(?m)^error |" + Reminder, screen);
        }

        [Fact]
        public void CountdownAtZeroEnablesTheButtonAgain()
        {
            LoginToMain("anna");
            Run("gps 48.3051 14.2862", "page 1", "tap btnPassiveAlarm", "tap btnDuration", "time 00:01", "tap btnContinue", "tap imageButtonStartPassiveAlarm");
            Assert.Contains("btnPassiveAlarm ImageButton image micromidebexpassive_fixedWhitev5 [disabled]", Until("Remaining time"));
            // Sleeps out the whole one-minute countdown before waiting for the button to be
            // enabled.
            System.Threading.Thread.Sleep(60000);
            Until("btnPassiveAlarm ImageButton image micromidebexpassive_fixedWhitev5\n");
        }

        [Fact]
        public void ReminderShowsADialogInFrontAndANotificationBehind()
        {
            LoginToMain("anna");
            var start = new[] { "tap btnPassiveAlarm", "tap btnDuration", "time 00:01", "tap btnContinue", "tap imageButtonStartPassiveAlarm" };
            Run("gps 48.3051 14.2862", "page 1");
            Run(start);
            // alarms lets the scheduled reminder go off now; with the app in front it comes as a
            // dialog with OK and Deactivate.
            var screen = Run("alarms");
            Assert.Contains("dialog \"Your passive alarm will be activated\" \"Please check in, or the alarm goes off in 30 seconds.\" [1 OK] [3 Deactivate]", screen);
            Assert.DoesNotMatch(Reminder, screen);
            Run("dialog 3");
            Assert.Equal("", Active());

            // Switching tabs reloads the passive tab, which must show the button enabled again
            // before the second start.
            Run("page 0", "page 1");
            Until("btnPassiveAlarm ImageButton image micromidebexpassive_fixedWhitev5\n");
            Run(start);
            // After back the app is not in front, so the same reminder comes as notification 2 and
            // no dialog.
            screen = Run("back", "alarms");
            Assert.Contains("notification 2 \"Your passive alarm will be activated\" \"Please check in, or the alarm goes off in 30 seconds.\"", screen);
            Assert.DoesNotContain("dialog", screen);
        }

        /// <summary>Anna's alarm, started on another of her devices, fired by the server once its clock passes its time, then shown on the passive tab.</summary>
        void FiredByTheServer()
        {
            LoginToMain("anna");
            Backend("POST", "/api/passivealarms", "{\"UserId\":\"u-anna\",\"DateTime\":\"" + DateTime.UtcNow.ToString("o")
                + "\",\"Timer\":\"00:01:00\",\"Message\":\"Checking the cellar\",\"Enabled\":true,\"Location\":{\"Latitude\":48.3051,\"Longitude\":14.2862}}", "anna");
            // Moves the server's clock past the one-minute timer so the server fires the alarm.
            Backend("POST", "/operator/clock/advance/2");
            Run("page 1");
            Until("layPassiveAlarm LinearLayout background #ff0000");
        }

        [Fact]
        public void AlarmFiredByTheServerTurnsTheScreenRedAndATapEndsIt()
        {
            FiredByTheServer();
            // The fired passive alarm names, by AlarmId, the alarm it raised, which the tap below
            // must terminate.
            var alarmId = JObject.Parse(Active())["AlarmId"];

            var screen = Run("tap btnPassiveAlarm");
            Assert.Contains("layPassiveAlarm LinearLayout background #808080", screen);
            Assert.Contains("btnPassiveAlarm ImageButton image micromidebexpassive_fixedWhitev5", screen);
            Assert.True((bool)JObject.Parse(Backend("GET", "/api/alarms/" + alarmId, null, "anna"))["WasTerminated"]);
            Assert.Equal("", Active());
        }

        [Fact]
        public void AFiredAlarmStaysWhenTheServerGivesNoAnswer()
        {
            FiredByTheServer();
            // A day later on the server the phone's token has expired: the alarm is asked for again and not given.
            Backend("POST", "/operator/clock/advance/2880");
            Run("page 0", "page 1");
            // Gives the refused request a second to come back; the layout must still be red.
            System.Threading.Thread.Sleep(1000);
            Assert.Contains("layPassiveAlarm LinearLayout background #ff0000", Run("screen"));
        }
    }
}
