/*
 * Runs the core's service classes against a backend started in-process on a free loopback port.
 * The tests sign in as seeded users and check what the server stores and returns. Each instance
 * gets its own HOME folder, and the constructor points SettingsHelper.WebService at the new server
 * before any service call. OperatorAsync reaches the operator routes, which move the server clock
 * and push hub settings. The services and the tests read the signed-in user from the static
 * UserInfo, so SignInAsync must run before any call that uses it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json;
using IxvoNix.Backend;
using IxvoNix.Core;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Models;
using IxvoNix.Core.Models.Enums;
using IxvoNix.Core.Services;
using IxvoNix.Core.ViewModels;
using Xunit;

namespace IxvoNix.Tests.Backend
{
    /// <summary>
    /// The core's services and its hub client against the server stand-in, started on a free
    /// loopback port with a fresh HOME for the phone's settings and accounts.
    /// </summary>
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// Unique for each test instance, so the settings and accounts of one test don't carry over
        /// to the next.
        /// </summary>
        private readonly string _home = Path.Combine(Path.GetTempPath(), "ixvonix-backend-" + Guid.NewGuid());
        /// <summary>
        /// Saved so that Dispose can restore HOME for the other test classes.
        /// </summary>
        private readonly string _oldHome = Environment.GetEnvironmentVariable("HOME");
        private readonly WebApplication _backend;
        private readonly HttpClient _operator = new HttpClient();

        public ServicesTests()
        {
            Directory.CreateDirectory(_home);
            // HOME is switched before the server starts and before any service call.
            Environment.SetEnvironmentVariable("HOME", _home);
            // Port 0 lets the OS choose a free port. The listener is stopped at once so the
            // backend can bind to that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _backend = BackendServer.Start(port);
            SettingsHelper.WebService = "http://127.0.0.1:" + port;
            // The trailing slash keeps relative routes such as clock/advance/11 under /operator/.
            _operator.BaseAddress = new Uri(SettingsHelper.WebService + "/operator/");
        }

        public void Dispose()
        {
            // Some tests have already stopped the backend; it is stopped here again and then
            // disposed.
            _backend.StopAsync().Wait();
            _backend.DisposeAsync().AsTask().Wait();
            Environment.SetEnvironmentVariable("HOME", _oldHome);
            Directory.Delete(_home, true);
        }

        /// <summary>
        /// Authenticating stores the token, and fetching the current user then fills UserInfo,
        /// which NewAlarm and the assertions read.
        /// </summary>
        private static async Task SignInAsync(string email, string password)
        {
            Assert.True(await new AuthenticationService().AuthenticateAsync(email, password));
            await new UserService().GetCurrentUserAsync(email);
        }

        /// <summary>
        /// Sends the body as JSON; a null body is sent as the JSON literal null. Any non-success
        /// status fails the test.
        /// </summary>
        private async Task OperatorAsync(string route, object body = null)
        {
            var response = await _operator.PostAsync(route, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// An active alarm at a fixed point. UserId comes from UserInfo, so a user must be signed
        /// in first.
        /// </summary>
        private static Alarm NewAlarm(string message)
        {
            return new Alarm
            {
                AlarmType = AlarmType.Active,
                Message = message,
                UserId = UserInfo.Id,
                TimeStamp = DateTime.Now,
                Location = new Location { Latitude = 48.3, Longitude = 14.28, Address = "Hauptstrasse 12" }
            };
        }

        [Fact]
        public async Task LoginGivesATokenOnlyForTheRightPasswordAndTheRoutesWantIt()
        {
            var auth = new AuthenticationService();
            // A wrong password neither authenticates nor leaves a token that the user route
            // accepts.
            Assert.False(await auth.AuthenticateAsync("anna@ixvonix.test", "wrong"));
            Assert.False(SettingsHelper.IsAuthenticated);
            Assert.Null(await new UserService().GetCurrentUserAsync("anna@ixvonix.test"));

            Assert.True(await auth.AuthenticateAsync("anna@ixvonix.test", "anna123"));
            Assert.True(SettingsHelper.IsAuthenticated);
            // A JWT has three dot-separated parts.
            Assert.Equal(3, SettingsHelper.AuthToken.Split('.').Length);
            Assert.NotNull(await new UserService().GetCurrentUserAsync("anna@ixvonix.test"));
        }

        [Fact]
        public async Task TheCurrentUserIsStoredForUserInfo()
        {
            await SignInAsync("anna@ixvonix.test", "anna123");
            Assert.Equal(("u-anna", "Anna Berg", "anna@ixvonix.test", "+4915100000001"), (UserInfo.Id, UserInfo.Name, UserInfo.Email, UserInfo.PhoneNumber));
        }

        [Fact]
        public async Task AnUnreachableServerGrantsNoAccess()
        {
            await SignInAsync("anna@ixvonix.test", "anna123");
            // With the server stopped, the access check returns false instead of throwing.
            await _backend.StopAsync();
            Assert.False(await new UserService().CheckForAccessAsync(UserInfo.Id));
        }

        [Fact]
        public async Task AnAlarmReachesTheInboxOfGroupMembersOnlyAndIsTerminated()
        {
            var alarms = new AlarmService();
            // The alarm is raised by ben, who shares a group with anna. It must reach anna's inbox
            // but not carl's.
            await SignInAsync("ben@ixvonix.test", "ben123");
            var created = await alarms.CreateAlarmAsync(NewAlarm("help"));
            Assert.Equal("Hauptstrasse 12", (await alarms.GetAlarmLocationAsync(created.Id)).Address);

            await SignInAsync("anna@ixvonix.test", "anna123");
            var row = Assert.Single(await alarms.GetAlarmsInboxAsync(UserInfo.Id));
            Assert.Equal((created.Id, "u-ben", "Ben Kraus", "help", false), (row.Id, row.UserId, row.UserName, row.Message, row.WasTerminated));

            await SignInAsync("carl@ixvonix.test", "carl123");
            Assert.Empty(await alarms.GetAlarmsInboxAsync(UserInfo.Id));

            var terminate = new TerminateAlarmViewModel { UserId = "u-ben", From = "mobile", ClientId = "mobile-1" };
            // An id one past the new alarm doesn't exist, so terminating it returns false.
            Assert.False(await alarms.TerminateAlarmAsync(created.Id + 1, terminate));
            Assert.True(await alarms.TerminateAlarmAsync(created.Id, terminate));
            Assert.True((await alarms.GetAlarmAsync(created.Id)).WasTerminated);
        }

        [Fact]
        public async Task AConfirmationCarriesItsResponderAndTheReplies()
        {
            var alarms = new AlarmService();
            await SignInAsync("ben@ixvonix.test", "ben123");
            var alarm = await alarms.CreateAlarmAsync(NewAlarm("help"));

            await SignInAsync("anna@ixvonix.test", "anna123");
            var updates = new AlarmUpdateService();
            // The update is made while signed in as anna, a group member answering ben's alarm.
            var update = await updates.CreateAlarmUpdateAsync(new AlarmUpdate
            {
                AlarmId = alarm.Id,
                UpdateType = AlarmUpdateType.Approve,
                UserId = UserInfo.Id,
                UserName = UserInfo.Name,
                Message = "coming",
                Location = new Location { Latitude = 48.31, Longitude = 14.29, Distance = 1200 }
            });
            Assert.True(await new MessageService().SendMessage(new Message { Text = "on my way", AlarmUpdateId = update.Id }));
            // A message for an update id that doesn't exist is refused.
            Assert.False(await new MessageService().SendMessage(new Message { Text = "lost", AlarmUpdateId = update.Id + 1 }));

            var stored = Assert.Single(await updates.GetAlarmUpdatesAsync(alarm.Id));
            // The stored update comes back with the responder's user, including the phone number,
            // the distance and its single message.
            Assert.Equal(("Anna Berg", "+4915100000001", 1200d, "on my way"), (stored.UserName, stored.User.PhoneNumber, stored.Location.Distance.Value, Assert.Single(stored.Messages).Text));
            // The Approve update marks the alarm as approved in ben's inbox.
            Assert.True(Assert.Single(await alarms.GetAlarmsInboxAsync("u-ben")).WasApproved);
        }

        [Fact]
        public async Task AnEnabledPassiveAlarmFiresOnceItsTimeHasPassed()
        {
            await SignInAsync("anna@ixvonix.test", "anna123");
            var service = new PassiveAlarmService();
            // Each passive alarm built here is due ten minutes after it is created.
            PassiveAlarm NewPassive(string message)
            {
                var start = DateTime.Now;
                return new PassiveAlarm { UserId = UserInfo.Id, DateTime = start, Timer = TimeSpan.FromMinutes(10), TriggerAt = start.AddMinutes(10), Enabled = true, Message = message, Location = new Location { Latitude = 48.3, Longitude = 14.28 } };
            }

            var cancelled = await service.RegisterAlarmAsync(NewPassive("cancelled"));
            // The first alarm is disabled before the clock moves, so only the second one may fire.
            cancelled.Enabled = false;
            await service.UpdateAlarmAsync(cancelled);
            var kept = await service.RegisterAlarmAsync(NewPassive("check on me"));
            // Nothing has fired yet, so the active passive alarm has no AlarmId.
            Assert.Null((await service.GetActivePassiveAlarmAsync(UserInfo.Id)).AlarmId);

            // Moving the server clock 11 minutes passes the 10-minute TriggerAt of both alarms.
            // Only the enabled one creates an alarm.
            await OperatorAsync("clock/advance/11");
            var fired = await service.GetActivePassiveAlarmAsync(UserInfo.Id);
            var alarm = Assert.Single(await new AlarmService().GetAlarmsUserAsync(UserInfo.Id));
            Assert.Equal((kept.Id, alarm.Id, AlarmType.Passive, "check on me"), (fired.Id, fired.AlarmId.Value, alarm.AlarmType, alarm.Message));
            // The fired alarm leads back to the passive alarm that created it.
            Assert.Equal(kept.Id, (await service.GetPassiveForAlarmAsync(alarm.Id)).Id);
        }

        [Fact]
        public async Task AWorkWeekIsCreatedThenUpdated()
        {
            await SignInAsync("carl@ixvonix.test", "carl123");
            var weeks = new WorkWeekService();
            // Week 12 has no entry yet, so the lookup returns null.
            Assert.Null(await weeks.GetWorkWeekForUserAsync(UserInfo.Id, 12));
            var created = await weeks.CreateWorkWeekAsync(new WorkWeek { UserId = UserInfo.Id, Week = 12, WorkPlanId = 1 });
            // Item2 is false after a successful call and true once the server is stopped, so it
            // signals failure.
            Assert.False(created.Item2);
            created.Item1.WorkPlanId = 2;
            Assert.False((await weeks.UpdateWorkWeekAsync(created.Item1)).Item2);
            Assert.Equal(2, (await weeks.GetWorkWeekForUserAsync(UserInfo.Id, 12)).WorkPlanId);

            await _backend.StopAsync();
            Assert.True((await weeks.UpdateWorkWeekAsync(created.Item1)).Item2);
        }

        [Fact]
        public async Task SettingsAreCreatedThenSaved()
        {
            await SignInAsync("anna@ixvonix.test", "anna123");
            var service = new SettingsService();
            // No settings exist until the first create.
            Assert.Null(await service.GetSettingsAsync(UserInfo.Id));

            var settings = await service.CreateSettingsAsync(new Settings { UserId = UserInfo.Id, DeviceName = "Flic 1", FlicEventType = 0 });
            // Hold is stored as 2, as the check below shows.
            settings.FlicEventType = (int)FlicEventType.Hold;
            settings.BeaconsEnabled = true;
            await service.SaveSettingsAsync(settings);

            var loaded = await service.GetSettingsAsync(UserInfo.Id);
            Assert.Equal((settings.Id, "Flic 1", 2, true), (loaded.Id, loaded.DeviceName, loaded.FlicEventType, loaded.BeaconsEnabled));
        }

        [Fact]
        public async Task ConfigurationIsFoundByKey()
        {
            await SignInAsync("carl@ixvonix.test", "carl123");
            var service = new ConfigurationService();
            Assert.Equal("+4915100009999", (await service.GetConfigurationAsync("twilio_phone_number")).Value);
            // An unknown key gives null instead of an error.
            Assert.Null(await service.GetConfigurationAsync("no_such_key"));
        }

        [Fact]
        public async Task TheHubBringsTheOperatorsUpdateToTheProxyOnlyWithAToken()
        {
            await SignInAsync("anna@ixvonix.test", "anna123");
            var proxy = new ConfigHubProxy();
            var updated = new TaskCompletionSource<bool>();
            // TrySetResult tolerates the event firing more than once.
            proxy.OnUpdateHubSettings += (sender, e) => updated.TrySetResult(true);
            await proxy.InitAsync();

            await OperatorAsync("hub", new { HubName = "hub-2", HubConnection = "Endpoint=sb://hub-2.test/" });
            // Waits up to ten seconds for the hub to deliver the update. On a timeout WhenAny
            // returns the delay task, and Assert.Same fails.
            Assert.Same(updated.Task, await Task.WhenAny(updated.Task, Task.Delay(10000)));
            Assert.Equal(("hub-2", "Endpoint=sb://hub-2.test/"), (SettingsHelper.HubName, SettingsHelper.HubConnection));
            // The pushed values reach both SettingsHelper and the configuration that the server
            // returns.
            Assert.Equal("hub-2", (await new ConfigurationService().GetConfigurationAsync("hub_name")).Value);

            // With the token cleared, connecting a new proxy to the hub must throw.
            SettingsHelper.AuthToken = "";
            await Assert.ThrowsAnyAsync<Exception>(() => new ConfigHubProxy().InitAsync());
        }
    }
}
