// Stands in for the app's server: the REST routes that the core's services call, the JWT login,
// the configuration hub, the operator's routes and the place search of the map.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxvoNix.Core.Models;
using IxvoNix.Core.Models.Communication;
using IxvoNix.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace IxvoNix.Backend
{
    /// <summary>
    /// The hub that tells the app's clients of configuration changes ("UpdateConfiguration").
    /// </summary>
    public class ConfigHub : Hub
    {
    }

    public static class BackendServer
    {
        public const string ApiPrefix = "/api/";
        public const string HubPath = "/confighub";

        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

        /// <summary>
        /// Starts the server on http://127.0.0.1:port with fresh state from the seed file beside it.
        /// </summary>
        public static WebApplication Start(int port)
        {
            var folder = Path.GetDirectoryName(typeof(BackendServer).Assembly.Location);
            var state = BackendState.Load(Path.Combine(folder, "BackendSeed.json"));

            // No watching of config files: a test run starts many servers in one process.
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = folder, Args = new[] { "--hostBuilder:reloadConfigOnChange=false" } });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            builder.Services.AddSingleton(state);
            builder.Services.AddSignalR().AddJsonProtocol(o => o.PayloadSerializerOptions.PropertyNamingPolicy = null);

            var app = builder.Build();
            app.UseWebSockets();
            app.Use(async (context, next) =>
            {
                var path = context.Request.Path.Value ?? "";
                var open = !path.StartsWith(ApiPrefix) && !path.StartsWith(HubPath) || path == ApiPrefix + "jwt" || path == ApiPrefix + "ping";
                string token = context.Request.Query["access_token"];
                var header = context.Request.Headers.Authorization.ToString();
                if (header.StartsWith("Bearer "))
                {
                    token = header.Substring(7);
                }

                if (!open && UserOfToken(state, token) == null)
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }

                await next();
            });

            MapApi(app.MapGroup(ApiPrefix), state);
            MapOperator(app, state);
            MapPlaces(app, state);
            app.MapHub<ConfigHub>(HubPath);

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        private static void MapApi(RouteGroupBuilder api, BackendState s)
        {
            api.MapGet("ping", () => "pong");
            Post<JObject>(api, "jwt", (c, login) =>
            {
                var user = s.FindUser((string)login["username"] ?? "");
                if (user == null || s.Withdrawn.Contains(user.Id) || !s.Passwords.TryGetValue(user.Id, out var password) || password != (string)login["password"])
                {
                    return Results.Unauthorized();
                }

                return new { access_token = CreateToken(s, user.Id) };
            });

            // users
            Get(api, "users/{email}", c => s.FindUser(Text(c, "email")));
            Get(api, "users/access/{id}", c => s.FindUser(Text(c, "id")) != null && !s.Withdrawn.Contains(Text(c, "id")));
            Post<ChangePassword>(api, "users/change", (c, change) =>
            {
                if (!s.Passwords.TryGetValue(change.UserId ?? "", out var password) || password != change.CurrentPassword || string.IsNullOrEmpty(change.NewPassword))
                {
                    return false;
                }

                s.Passwords[change.UserId] = change.NewPassword;
                return true;
            });

            // alarms
            Get(api, "alarms", c => s.Alarms.Select(s.Full).ToList());
            Post<Alarm>(api, "alarms", (c, alarm) =>
            {
                alarm.LocationId = s.AddLocation(alarm.Location) ?? alarm.LocationId;
                alarm.TimeStamp = alarm.TimeStamp == default ? s.Now : alarm.TimeStamp.ToUniversalTime();
                alarm.WasTerminated = false;
                return s.Full(BackendState.Add(s.Alarms, alarm));
            });
            Get(api, "alarms/{id:int}", c => s.Full(s.Alarms.FirstOrDefault(a => a.Id == Id(c))));
            Put<Alarm>(api, "alarms/{id:int}", (c, alarm) =>
            {
                var stored = s.Alarms.FirstOrDefault(a => a.Id == Id(c));
                if (stored != null)
                {
                    stored.Message = alarm.Message ?? stored.Message;
                    stored.WasTerminated = alarm.WasTerminated;
                }
                return s.Full(stored);
            });
            Get(api, "alarms/location/{id:int}", c => s.Full(s.Alarms.FirstOrDefault(a => a.Id == Id(c)))?.Location);
            Get(api, "alarms/user/{id}", c => s.Alarms.Where(a => a.UserId == Text(c, "id")).Select(s.Full).ToList());
            Get(api, "alarms/inbox/user/{id}", c =>
            {
                var mates = s.GroupMates(Text(c, "id"));
                return s.Alarms.Where(a => a.UserId == Text(c, "id") || mates.Contains(a.UserId))
                    .OrderByDescending(a => a.TimeStamp).Select(a => (AlarmViewModel)s.Full(a)).ToList();
            });
            Post<TerminateAlarmViewModel>(api, "alarms/terminate/{id:int}", (c, terminate) =>
            {
                var stored = s.Alarms.FirstOrDefault(a => a.Id == Id(c));
                if (stored == null)
                {
                    return false;
                }

                stored.WasTerminated = true;
                return true;
            });

            // alarm updates and their messages
            Post<AlarmUpdate>(api, "alarmupdates", (c, update) =>
            {
                var user = s.FindUser(update.UserId);
                if (user == null || !s.Alarms.Any(a => a.Id == update.AlarmId))
                {
                    return null;
                }

                update.LocationId = s.AddLocation(update.Location) ?? update.LocationId;
                update.TimeStamp = update.TimeStamp.ToUniversalTime();
                update.UserName = update.UserName ?? user.FirstName + " " + user.LastName;
                var messages = update.Messages;
                update.Messages = null;
                BackendState.Add(s.AlarmUpdates, update);
                foreach (var message in messages ?? new List<Message>())
                {
                    message.AlarmUpdateId = update.Id;
                    BackendState.Add(s.Messages, message);
                }
                return s.Full(update);
            });
            Get(api, "alarmupdates/{id:int}", c => s.Full(s.AlarmUpdates.FirstOrDefault(u => u.Id == Id(c))));
            Get(api, "alarmupdates/alarm/{id:int}", c => s.AlarmUpdates.Where(u => u.AlarmId == Id(c)).OrderBy(u => u.TimeStamp).Select(s.Full).ToList());
            Post<Message>(api, "messages", (c, message) =>
            {
                if (message == null || !s.AlarmUpdates.Any(u => u.Id == message.AlarmUpdateId))
                {
                    return false;
                }

                message.AlarmUpdate = null;
                BackendState.Add(s.Messages, message);
                return true;
            });

            // alarm groups
            Get(api, "alarmgroups", c => s.AlarmGroups);
            Get(api, "alarmgroups/{id:int}", c => s.AlarmGroups.FirstOrDefault(g => g.Id == Id(c)));
            Get(api, "alarmgroups/getaguserid/{id}", c => s.AlarmGroups.Where(g => g.AlarmGroupUsers.Any(u => u.UserId == Text(c, "id"))).ToList());

            // beacons
            Post<Beacon>(api, "alarmbeacons", (c, beacon) => BackendState.Add(s.Beacons, Bare(beacon)));
            Get(api, "alarmbeacons", c => s.Beacons.FirstOrDefault(b => b.Id1 == c.Request.Query["id1"] && b.Id2.ToString() == c.Request.Query["id2"] && b.Id3.ToString() == c.Request.Query["id3"]));
            Put<Beacon>(api, "alarmbeacons/{id:int}", (c, beacon) => Replace(s.Beacons, Id(c), Bare(beacon)));

            // configuration
            Get(api, "configuration/{id:int}", c => s.Configurations.FirstOrDefault(k => k.Id == Id(c)));
            Get(api, "configuration/key/{key}", c => s.Configurations.FirstOrDefault(k => k.Key == Text(c, "key")));
            Post<List<string>>(api, "configuration/getConfigs", (c, keys) => s.Configurations.Where(k => keys.Contains(k.Key)).ToList());

            // devices
            Post<Device>(api, "devices", (c, device) => BackendState.Add(s.Devices, device));
            Get(api, "devices/{id:int}", c => s.Devices.FirstOrDefault(d => d.Id == Id(c)));
            Get(api, "devices/user/{id}", c => s.Devices.LastOrDefault(d => d.UserId == Text(c, "id")));

            // notifications: taken as sent; the push hub and the SMS gateway are not the server's
            Post<Notification>(api, "notifications/apns", (c, notification) => true);
            Post<Sms>(api, "notifications/sms", (c, sms) => true);

            // passive alarms
            Post<PassiveAlarm>(api, "passivealarms", (c, passiveAlarm) =>
            {
                passiveAlarm.LocationId = s.AddLocation(passiveAlarm.Location) ?? passiveAlarm.LocationId;
                passiveAlarm.DateTime = passiveAlarm.DateTime.ToUniversalTime();
                passiveAlarm.TriggerAt = passiveAlarm.TriggerAt == default ? passiveAlarm.DateTime + passiveAlarm.Timer : passiveAlarm.TriggerAt.ToUniversalTime();
                passiveAlarm.AlarmId = null;
                return s.Full(BackendState.Add(s.PassiveAlarms, passiveAlarm));
            });
            Put<PassiveAlarm>(api, "passivealarms/{id:int}", (c, passiveAlarm) =>
            {
                var stored = s.PassiveAlarms.FirstOrDefault(p => p.Id == Id(c));
                if (stored != null)
                {
                    stored.Enabled = passiveAlarm.Enabled;
                    stored.Message = passiveAlarm.Message ?? stored.Message;
                }
                return s.Full(stored);
            });
            Get(api, "passivealarms/getactive/{id}", c => s.Full(s.PassiveAlarms.LastOrDefault(p => p.UserId == Text(c, "id") && p.Enabled)));
            Get(api, "passivealarms/foralarm/{id:int}", c => s.Full(s.PassiveAlarms.FirstOrDefault(p => p.AlarmId == Id(c))));

            // settings
            Post<Settings>(api, "settings", (c, settings) => BackendState.Add(s.Settings, Bare(settings)));
            Put<Settings>(api, "settings/{id:int}", (c, settings) => Replace(s.Settings, Id(c), Bare(settings)));
            Get(api, "settings/user/{id}", c => s.Settings.LastOrDefault(k => k.UserId == Text(c, "id")));

            // work plans, weeks and the triggers that the week's plan sets off
            Post<CreateTriggerViewModel>(api, "triggers/workweek/{id:int}", (c, trigger) =>
            {
                if (!s.WorkWeeks.Any(w => w.Id == Id(c)))
                {
                    return false;
                }

                s.Triggers[Id(c)] = new List<CreateTriggerViewModel> { trigger };
                return true;
            });
            Post<string>(api, "triggers/workweek/delete/{id:int}", (c, userName) =>
            {
                var week = s.WorkWeeks.FirstOrDefault(w => w.Id == Id(c));
                if (week == null || s.FindUser(userName ?? "")?.Id != week.UserId)
                {
                    return false;
                }

                s.Triggers.Remove(week.Id);
                return true;
            });
            Post<string>(api, "triggers/workweek/reschedule/{id:int}", (c, userName) => s.Triggers.ContainsKey(Id(c)));
            Post<WorkPlan>(api, "workplans", (c, plan) => BackendState.Add(s.WorkPlans, plan));
            Put<WorkPlan>(api, "workplans/{id:int}", (c, plan) => Replace(s.WorkPlans, Id(c), plan));
            Get(api, "workplans/getforuser/{id}", c => s.WorkPlans.Where(p => p.UserId == Text(c, "id")).ToList());
            Get(api, "workplans/getworkplan/{id:int}", c => s.WorkPlans.FirstOrDefault(p => p.Id == Id(c)));
            Post<WorkWeek>(api, "workweeks", (c, week) => BackendState.Add(s.WorkWeeks, Bare(week)));
            Get(api, "workweeks/{id:int}", c => s.WorkWeeks.FirstOrDefault(w => w.Id == Id(c)));
            Put<WorkWeek>(api, "workweeks/{id:int}", (c, week) => Replace(s.WorkWeeks, Id(c), Bare(week)));
            Get(api, "workweeks/{userId}/{week:int}", c => s.WorkWeeks.LastOrDefault(w => w.UserId == Text(c, "userId") && w.Week == Id(c, "week")));
        }

        /// <summary>
        /// The server operator's routes (no token): push a configuration change to the hub's
        /// clients, withdraw a user's access, move the server's clock forward.
        /// </summary>
        private static void MapOperator(WebApplication app, BackendState s)
        {
            app.MapPost("/operator/hub", async (HttpContext c, IHubContext<ConfigHub> hub) =>
            {
                var message = await Body<UpdateHubMessage>(c);
                lock (s)
                {
                    SetConfiguration(s, "hub_name", message.HubName);
                    SetConfiguration(s, "hub_connection", message.HubConnection);
                }
                await Broadcast(hub, message);
            });
            app.MapPost("/operator/twilio", async (HttpContext c, IHubContext<ConfigHub> hub) =>
            {
                var message = await Body<UpdateTwilioMessage>(c);
                lock (s)
                {
                    SetConfiguration(s, "twilio_phone_number", message.PhoneNumber);
                }
                await Broadcast(hub, message);
            });
            app.MapPost("/operator/access/{id}/withdraw", (HttpContext c) =>
            {
                lock (s)
                {
                    s.Withdrawn.Add(Text(c, "id"));
                }
            });
            app.MapPost("/operator/clock/advance/{minutes:int}", (HttpContext c) =>
            {
                lock (s)
                {
                    s.ClockAdvance += TimeSpan.FromMinutes(Id(c, "minutes"));
                    return s.Now.ToString("o");
                }
            });
        }

        /// <summary>
        /// Place autocomplete and geocode by place id, answering in the shapes of the map
        /// service's JSON, from the seed's small table of places.
        /// </summary>
        private static void MapPlaces(WebApplication app, BackendState s)
        {
            app.MapGet("/maps/api/place/autocomplete/json", (HttpContext c) =>
            {
                string input = c.Request.Query["input"];
                var found = string.IsNullOrWhiteSpace(input) ? new List<Place>() : s.Places.Where(p => p.Description.Contains(input.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
                // The map service's autocomplete answer also carries a status field, such as OK or
                // ZERO_RESULTS; this answer has only the predictions, each with its description
                // and place id.
                return Json(new
                {
                    predictions = found.Select(p => new { description = p.Description, place_id = p.PlaceId })
                });
            });
            app.MapGet("/maps/api/geocode/json", (HttpContext c) =>
            {
                var found = s.Places.Where(p => p.PlaceId == c.Request.Query["place_id"]).ToList();
                // The map service's geocode results also carry a status field and, for each
                // result, the formatted address, place id, address components and types; here each
                // result has only the latitude and longitude.
                return Json(new
                {
                    results = found.Select(p => new { geometry = new { location = new { lat = p.Lat, lng = p.Lng } } })
                });
            });
        }

        private static Task Broadcast(IHubContext<ConfigHub> hub, MessageBase message)
        {
            message.Id = Guid.NewGuid();
            message.TimeStamp = DateTime.UtcNow;
            return hub.Clients.All.SendAsync("UpdateConfiguration", message);
        }

        private static void SetConfiguration(BackendState s, string key, string value)
        {
            var configuration = s.Configurations.FirstOrDefault(k => k.Key == key) ?? BackendState.Add(s.Configurations, new Configuration { Key = key });
            configuration.Value = value;
        }

        private static string CreateToken(BackendState s, string userId)
        {
            var header = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            var payload = Base64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { sub = userId, exp = new DateTimeOffset(s.Now.AddDays(1)).ToUnixTimeSeconds() })));
            return header + "." + payload + "." + Sign(s, header + "." + payload);
        }

        /// <summary>
        /// The user a token was signed for, when the signature holds and it has not expired.
        /// </summary>
        private static User UserOfToken(BackendState s, string token)
        {
            var parts = (token ?? "").Split('.');
            if (parts.Length != 3 || Sign(s, parts[0] + "." + parts[1]) != parts[2])
            {
                return null;
            }

            var payload = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(parts[1].Replace('-', '+').Replace('_', '/').PadRight((parts[1].Length + 3) / 4 * 4, '='))));
            if ((long)payload["exp"] < new DateTimeOffset(s.Now).ToUnixTimeSeconds())
            {
                return null;
            }

            lock (s)
            {
                return s.FindUser((string)payload["sub"]);
            }
        }

        private static string Sign(BackendState s, string data)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(s.TokenKey)))
            {
                return Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }

        private static string Base64Url(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static void Get(RouteGroupBuilder api, string pattern, Func<HttpContext, object> answer)
        {
            api.MapGet(pattern, (HttpContext c) => Answer(c, answer));
        }

        private static void Post<T>(RouteGroupBuilder api, string pattern, Func<HttpContext, T, object> answer)
        {
            api.MapPost(pattern, async (HttpContext c) => { var body = await Body<T>(c); return Answer(c, x => answer(x, body)); });
        }

        private static void Put<T>(RouteGroupBuilder api, string pattern, Func<HttpContext, T, object> answer)
        {
            api.MapPut(pattern, async (HttpContext c) => { var body = await Body<T>(c); return Answer(c, x => answer(x, body)); });
        }

        /// <summary>
        /// Runs a route's answer on the state (after firing the passive alarms that are due); a
        /// missing record is 404, a refused one (false) is 400.
        /// </summary>
        private static IResult Answer(HttpContext c, Func<HttpContext, object> answer)
        {
            var state = (BackendState)c.RequestServices.GetService(typeof(BackendState));
            lock (state)
            {
                state.FirePassiveAlarms();
                var result = answer(c);
                if (false.Equals(result))
                {
                    return Results.Content("false", "application/json", null, StatusCodes.Status400BadRequest);
                }

                return result as IResult ?? (result == null ? Results.NotFound() : Json(result));
            }
        }

        private static IResult Json(object value)
        {
            return Results.Content(JsonConvert.SerializeObject(value, JsonSettings), "application/json");
        }

        private static async Task<T> Body<T>(HttpContext c)
        {
            using (var reader = new StreamReader(c.Request.Body))
            {
                return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
            }
        }

        private static string Text(HttpContext c, string name)
        {
            return (string)c.Request.RouteValues[name];
        }

        private static int Id(HttpContext c, string name = "id")
        {
            return int.Parse(Text(c, name));
        }

        private static T Bare<T>(T item)
        {
            foreach (var property in typeof(T).GetProperties().Where(p => p.Name == "User" || p.Name == "Alarm" || p.Name == "WorkPlan"))
            {
                property.SetValue(item, null);
            }
            return item;
        }

        private static T Replace<T>(List<T> list, int id, T item) where T : Entity
        {
            var index = list.FindIndex(x => x.Id == id);
            if (index < 0)
            {
                return null;
            }

            item.Id = id;
            list[index] = item;
            return item;
        }
    }
}
