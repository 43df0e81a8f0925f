/*
 * xUnit tests for the core models. They check how an alarm's status follows from its updates, what
 * the explicit casts from the local database models carry over, how an alarm becomes a view model,
 * and how a beacon compares against shared beacons. Each test builds its objects inline, so no
 * state is shared and the tests can run in any order.
 */
using System;
using System.Collections.Generic;
using IxvoNix.Core.Models;
using IxvoNix.Core.Models.Enums;
using IxvoNix.Core.ViewModels;
using Xunit;
using Local = IxvoNix.Core.LocalDatabase.Models;

namespace IxvoNix.Tests.Core
{
    public class ModelTests
    {
        [Fact]
        public void AnyRejectMakesTheAlarmRejected()
        {
            // An alarm with no updates, or with only an approval, is active. A reject next to an
            // approval makes it rejected.
            Assert.Equal(AlarmStatus.Active, new Alarm().GetAlarmStatus());
            Assert.Equal(AlarmStatus.Active, new Alarm { AlarmUpdates = new List<AlarmUpdate> { new AlarmUpdate { UpdateType = AlarmUpdateType.Approve } } }.GetAlarmStatus());
            Assert.Equal(AlarmStatus.Rejected, new Alarm
            {
                AlarmUpdates = new List<AlarmUpdate>
                {
                    new AlarmUpdate { UpdateType = AlarmUpdateType.Reject },
                    new AlarmUpdate { UpdateType = AlarmUpdateType.Approve }
                }
            }.GetAlarmStatus());
        }

        [Fact]
        public void ExplicitConversionsCopyTheStoredFields()
        {
            var time = new DateTime(2024, 3, 4, 10, 30, 0);
            var alarm = (Alarm)new Local.Alarm { Id = 1, AlarmType = AlarmType.Passive, DeviceId = 2, LocationId = 3, Message = "m", TimeStamp = time, UserId = "u", WasTerminated = true };
            // Comparing tuples checks every copied field in one assertion. DeviceId and LocationId
            // are read through Value because they are nullable on the core alarm.
            Assert.Equal((1, AlarmType.Passive, 2, 3, "m", time, "u", true), (alarm.Id, alarm.AlarmType, alarm.DeviceId.Value, alarm.LocationId.Value, alarm.Message, alarm.TimeStamp, alarm.UserId, alarm.WasTerminated));
            // The cast leaves the update list empty but not null, since Assert.Empty fails on
            // null. With no updates the status is active.
            Assert.Empty(alarm.AlarmUpdates);
            Assert.Equal(AlarmStatus.Active, alarm.GetAlarmStatus());

            var location = (Location)new Local.Location { Id = 3, Name = "n", Latitude = 48.3, Longitude = 14.2, Address = "a", Distance = 12.5 };
            Assert.Equal((3, "n", 48.3, 14.2, "a", 12.5), (location.Id, location.Name, location.Latitude, location.Longitude, location.Address, location.Distance.Value));

            var passive = (PassiveAlarm)new Local.PassiveAlarm { Id = 4, Timer = TimeSpan.FromMinutes(5), DateTime = time, LocationId = 3, Message = "p", UserId = "u", Enabled = true, AlarmId = 1 };
            Assert.Equal((4, TimeSpan.FromMinutes(5), time, 3, "p", "u", true, 1), (passive.Id, passive.Timer, passive.DateTime, passive.LocationId, passive.Message, passive.UserId, passive.Enabled, passive.AlarmId.Value));
            // TriggerAt is not set by the cast and keeps its default value.
            Assert.Equal(default(DateTime), passive.TriggerAt);

            var week = (WorkWeek)new Local.WorkWeek { Id = 5, Week = 12, WorkPlanId = 6, UserId = "u" };
            Assert.Equal((5, 12, 6, "u"), (week.Id, week.Week, week.WorkPlanId, week.UserId));
        }

        [Fact]
        public void AnApprovalMarksTheAlarmApprovedAndItsUserNamesIt()
        {
            var alarm = new Alarm { Id = 8, User = new User { FirstName = "Ada", LastName = "Moser" }, AlarmUpdates = new List<AlarmUpdate> { new AlarmUpdate { UpdateType = AlarmUpdateType.Reject } } };
            var rejected = (AlarmViewModel)alarm;
            Assert.False(rejected.WasApproved);
            // UserName joins the first and last name with one space.
            Assert.Equal("Ada Moser", rejected.UserName);

            // Once an approval is added, WasApproved turns true even though the earlier reject is
            // still in the list.
            alarm.AlarmUpdates.Add(new AlarmUpdate { UpdateType = AlarmUpdateType.Approve });
            Assert.True(((AlarmViewModel)alarm).WasApproved);
        }

        [Fact]
        public void BeaconMatchesOnlyASharedBeaconWithAllThreeIds()
        {
            var beacon = new Beacon { Id1 = "f7826da6-4fa2-4e98-8024-bc5b71e0893e", Id2 = 100, Id3 = 7 };
            // A match needs the same Id1 and the numeric Id2 and Id3 to equal the shared beacon's
            // strings. A different Id3 gives -1, another Beacon with the same ids gives -1, and
            // null gives 1.
            Assert.Equal(0, beacon.CompareTo(new SharedBeacon { Id1 = beacon.Id1, Id2 = "100", Id3 = "7" }));
            Assert.Equal(-1, beacon.CompareTo(new SharedBeacon { Id1 = beacon.Id1, Id2 = "100", Id3 = "8" }));
            Assert.Equal(-1, beacon.CompareTo(new Beacon { Id1 = beacon.Id1, Id2 = 100, Id3 = 7 }));
            Assert.Equal(1, beacon.CompareTo(null));
        }
    }
}
