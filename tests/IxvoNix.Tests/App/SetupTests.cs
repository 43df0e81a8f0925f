/*
 * Walks through the first-run schedule setup, then reads back from the backend the work plan and
 * this week's entry that the setup created. The day checkboxes toggle, so the plan must hold only
 * the days left checked.
 */
using System.Linq;
using IxvoNix.Core.Helpers;
using Newtonsoft.Json.Linq;
using Xunit;

namespace IxvoNix.Tests.App
{
    /// <summary>Job 3: the work schedule setup after the first login (WorkingHoursActivity, WorkingDaysActivity).</summary>
    public class SetupTests : PhoneTest
    {
        [Fact]
        public void Setup_CreatesThePlanAndThisWeek_WithTheCheckedDaysAndTimes()
        {
            FirstLogin("anna");
            Assert.StartsWith("== WorkingHoursActivity", Run("tap btnFrom", "time 08:00", "tap btnNext"));
            Run("tap btnTo", "time 17:30", "tap btnNext");
            // cbTueday is tapped twice and ends unchecked, so day 2 is missing from the expected
            // plan.
            Run("tap cbMonday", "tap cbTueday", "tap cbWednesday", "tap cbThursday", "tap cbFriday", "tap cbTueday");
            Assert.StartsWith("== MainActivity", Run("tap btnFinish"));

            var week = DateHelper.GetCurrentWeek();
            var plan = JArray.Parse(Backend("GET", "/api/workplans/getforuser/u-anna", user: "anna")).Single();
            Assert.Equal("Plan week " + week, (string)plan["Name"]);
            // The days are compared as sorted strings of day number and times, so the order the
            // server returns them in doesn't matter.
            Assert.Equal(new[] { "1 08:00:00-17:30:00", "3 08:00:00-17:30:00", "4 08:00:00-17:30:00", "5 08:00:00-17:30:00" },
                plan["WorkDays"].Select(d => d["Day"] + " " + d["From"] + "-" + d["To"]).OrderBy(d => d));
            var workWeek = JObject.Parse(Backend("GET", "/api/workweeks/u-anna/" + week, user: "anna"));
            // This week's entry must point to the new plan.
            Assert.Equal((int)plan["Id"], (int)workWeek["WorkPlanId"]);
        }
    }
}
