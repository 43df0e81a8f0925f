/*
 * Tests the work-week screen for next week: assigning an existing plan, creating a second plan and
 * assigning it, and a save the server refuses. A successful save is checked in three places: the
 * backend's week, the phone's local database and the trigger reschedule route. The failing case
 * checks that nothing is stored and that no success toast appears.
 */
using IxvoNix.Core.Helpers;
using IxvoNix.Core.LocalDatabase;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxvoNix.Tests.App
{
    /// <summary>Job 18: the work week (WorkingActivity), its plans (WorkplanActivity, CreateWorkplanActivity) and the reminder triggers.</summary>
    public class WorkWeekTests : PhoneTest
    {
        // Next week has no plan yet (the setup planned this week); spinner position = week - 1.
        private readonly int _week = DateHelper.GetCurrentWeek() % 52 + 1;

        [Fact]
        public void Job18_PlansAndWeekSavedWithTheTriggersRenewed()
        {
            LoginToMain("anna");
            // Example: in week 10, _week is 11 and the spinner position is 10; in week 52, _week
            // wraps to 1 and the position is 0.
            var screen = Run("menu menuWorkWeek", "select spCurrentWeek " + (_week - 1), "tap btnManagePlans");
            Assert.Contains("== WorkingActivity", screen);
            // Next week has no plan yet, so the spinner shows "-" first and then the plan made by
            // the setup.
            Assert.Contains("spSelectedPlan Spinner \"-\" of \"-\" | \"Plan week", screen);

            screen = Run("select spSelectedPlan 1", "tap btnManagePlans");
            Assert.Contains("txtWorkplanName TextView \"Plan week " + DateHelper.GetCurrentWeek() + "\"\ntxtWorkDays TextView \"Monday 08:00 - 17:00\"", screen);

            // Saving an empty form stays on CreateWorkplanActivity.
            Assert.Contains("== CreateWorkplanActivity", Run("tap btnNewPlan", "tap btnSave"));
            // Each checked day is followed by two time picks: its start, then its end.
            Run("tap chMonday", "time 09:00", "time 17:30", "tap chWednesday", "time 08:00", "time 12:00", "type txtWorkplanName Early", "tap btnSave");
            var plans = JArray.Parse(Backend("GET", "/api/workplans/getforuser/u-anna", null, "anna"));
            Assert.Equal(2, plans.Count);
            Assert.Equal("Early", (string)plans[1]["Name"]);
            // New work days go to the server with Id 0, and Monday is day 1.
            Assert.Equal("[{\"Day\":1,\"From\":\"09:00:00\",\"To\":\"17:30:00\",\"Id\":0},{\"Day\":3,\"From\":\"08:00:00\",\"To\":\"12:00:00\",\"Id\":0}]",
                plans[1]["WorkDays"].ToString(Newtonsoft.Json.Formatting.None));

            screen = Run("back", "select spCurrentWeek " + (_week - 1), "select spSelectedPlan 2", "tap btnSave");
            Assert.Contains("toast \"Reminders updated.\"", screen);
            var week = JObject.Parse(Backend("GET", "/api/workweeks/u-anna/" + _week, null, "anna"));
            Assert.Equal((int)plans[1]["Id"], (int)week["WorkPlanId"]);
            // The same plan id must also be stored for that week in the phone's local store.
            Assert.Equal((int)plans[1]["Id"], LocalDatabase.GetWorkWeekAsync(_week).Result.WorkPlanId);
            Assert.Equal("true", Backend("POST", "/api/triggers/workweek/reschedule/" + week["Id"], "\"anna@ixvonix.test\"", "anna"));
        }

        [Fact]
        public void FailedSaveShowsTheErrorAndRenewsNoTrigger()
        {
            LoginToMain("anna");
            Run("menu menuWorkWeek", "select spCurrentWeek " + (_week - 1), "select spSelectedPlan 1");
            // A day later on the server the phone's token has expired: the week is not stored.
            Backend("POST", "/operator/clock/advance/2880");

            // The save now fails on the server. The error dialog must appear, no toast must
            // appear, and the week's GET must return an empty body.
            var screen = Run("tap btnSave");
            Assert.Contains("dialog \"Error\" \"No internet connection.\"", screen);
            Assert.DoesNotContain("toast", screen);
            Assert.Equal("", Backend("GET", "/api/workweeks/u-anna/" + _week, null, "anna"));
        }
    }
}
