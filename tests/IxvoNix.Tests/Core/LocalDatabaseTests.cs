/*
 * Checks the phone's local store on a database file in a temporary HOME of its own, created fresh
 * by CreateDb for each test. The store keeps three alarm slots apart: the active alarm, the fired
 * passive alarm and the current passive alarm. Each slot is set, read and removed on its own. It
 * also holds work weeks keyed by week number, work plans with their days, and a set of tags. Store
 * is called statically, so SettingsHelper.DbFilePath must be set before CreateDb and before every
 * other call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Models;
using IxvoNix.Core.Models.Enums;
using Xunit;
using Store = IxvoNix.Core.LocalDatabase.LocalDatabase;

namespace IxvoNix.Tests.Core
{
    /// <summary>
    /// The phone's local store, on a database in a HOME of its own.
    /// </summary>
    public class LocalDatabaseTests : IDisposable
    {
        /// <summary>
        /// Unique for each test instance, so each test starts with an empty database.
        /// </summary>
        private readonly string _home = Path.Combine(Path.GetTempPath(), "ixvonix-db-" + Guid.NewGuid());
        private readonly string _oldHome = Environment.GetEnvironmentVariable("HOME");

        public LocalDatabaseTests()
        {
            Directory.CreateDirectory(_home);
            Environment.SetEnvironmentVariable("HOME", _home);
            // The database path must point into the new HOME before CreateDb runs. Wait holds the
            // constructor until CreateDb has finished.
            SettingsHelper.DbFilePath = Path.Combine(_home, "test.db");
            Store.CreateDb().Wait();
        }

        public void Dispose()
        {
            // Restores HOME for the other test classes; deleting the folder also removes the
            // database file.
            Environment.SetEnvironmentVariable("HOME", _oldHome);
            Directory.Delete(_home, true);
        }

        [Fact]
        public async Task ActiveFiredAndCurrentPassiveAlarmsAreKeptApartAndRemovedAlone()
        {
            // One location with id 7, shared by the active alarm and the current passive alarm.
            var location = new Location { Id = 7, Address = "Hauptstrasse 12", Latitude = 48.3, Longitude = 14.28 };
            await Store.SetAlarmAsync(new Alarm { Id = 1, AlarmType = AlarmType.Active, Message = "help", UserId = "u1", LocationId = 7, Location = location });
            await Store.SetPassiveAlarmAsync(new Alarm { Id = 2, AlarmType = AlarmType.Passive, Message = "fired", UserId = "u1" });
            await Store.SetCurrentPassiveAlarmAsync(new PassiveAlarm { Id = 3, Timer = TimeSpan.FromMinutes(15), LocationId = 7, Location = location, Enabled = true, AlarmId = 2 });

            var active = await Store.GetAlarmAsync();
            Assert.Equal(1, active.Id);
            Assert.Equal("help", active.Message);
            // The active alarm comes back with its full location, not only the location id.
            Assert.Equal("Hauptstrasse 12", active.Location.Address);
            Assert.Equal(2, (await Store.GetPassiveAlarmAsync()).Id);
            var current = await Store.GetCurrentPassiveAlarmAsync();
            Assert.Equal(3, current.Id);
            // The timer and the link to the fired alarm survive the round trip.
            Assert.Equal(TimeSpan.FromMinutes(15), current.Timer);
            Assert.Equal(2, current.AlarmId);

            // A second active alarm replaces the first one only.
            await Store.SetAlarmAsync(new Alarm { Id = 4, AlarmType = AlarmType.Active });
            Assert.Equal(4, (await Store.GetAlarmAsync()).Id);
            Assert.Equal(2, (await Store.GetPassiveAlarmAsync()).Id);

            // Each Remove clears only its own slot. After each step the test reads the remaining
            // slots to confirm they are still there.
            await Store.RemoveAlarmAsync();
            Assert.Null(await Store.GetAlarmAsync());
            Assert.NotNull(await Store.GetPassiveAlarmAsync());
            Assert.NotNull(await Store.GetCurrentPassiveAlarmAsync());

            await Store.RemovePassiveAlarmAsync();
            Assert.Null(await Store.GetPassiveAlarmAsync());
            Assert.NotNull(await Store.GetCurrentPassiveAlarmAsync());

            await Store.RemoveCurrentPassiveAlarmAsync();
            Assert.Null(await Store.GetCurrentPassiveAlarmAsync());
        }

        [Fact]
        public async Task WorkWeekAndPlanWithItsDaysComeBack()
        {
            var plan = new WorkPlan
            {
                Id = 5,
                Name = "Early",
                UserId = "u1",
                WorkDays = new List<WorkDay>
                {
                    new WorkDay { Day = 1, From = new TimeSpan(7, 0, 0), To = new TimeSpan(15, 30, 0) },
                    new WorkDay { Day = 5, From = new TimeSpan(8, 0, 0), To = new TimeSpan(12, 0, 0) }
                }
            };

            // The week is stored before its plan exists, and the add still returns true.
            Assert.True(await Store.AddWorkWeekAsync(new WorkWeek { Id = 9, Week = 12, WorkPlanId = 5, UserId = "u1" }));
            Assert.True(await Store.AddWorkPlanAsync(plan));
            // The week saved again with another plan replaces the first entry.
            Assert.True(await Store.AddWorkWeekAsync(new WorkWeek { Id = 9, Week = 12, WorkPlanId = 6, UserId = "u1" }));

            // Weeks are read by week number; week 13 was never stored.
            var week = await Store.GetWorkWeekAsync(12);
            Assert.Equal(6, week.WorkPlanId);
            Assert.Equal("u1", week.UserId);
            Assert.Null(await Store.GetWorkWeekAsync(13));

            var stored = await Store.GetWorkPlanAsync(5);
            Assert.Equal("Early", stored.Name);
            Assert.Equal(2, stored.WorkDays.Count);
            // The days come back in the order they were added, with their times.
            Assert.Equal(5, stored.WorkDays[1].Day);
            Assert.Equal(new TimeSpan(15, 30, 0), stored.WorkDays[0].To);
            // The week refers to plan 6, but plan 6 was never stored, so reading it gives null.
            Assert.Null(await Store.GetWorkPlanAsync(6));
        }

        [Fact]
        public async Task TagsAreAddedOnceAndRemovedAlone()
        {
            // The second "north" is not added again. The tags are sorted before comparing because
            // the store's order is not checked.
            await Store.AddTag("north");
            await Store.AddTag("south");
            await Store.AddTag("north");
            Assert.Equal(new[] { "north", "south" }, (await Store.GetTags()).OrderBy(t => t));

            // Removing "north" leaves "south" untouched.
            await Store.RemoveTag("north");
            Assert.Equal(new[] { "south" }, (await Store.GetTags()).ToArray());
        }
    }
}
