// Stands in for the app's server: its store, kept in memory and seeded from BackendSeed.json.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxvoNix.Core.Models;
using IxvoNix.Core.Models.Enums;
using IxvoNix.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IxvoNix.Backend
{
    public class Place
    {
        public string PlaceId { get; set; }
        public string Description { get; set; }
        public double Lat { get; set; }
        public double Lng { get; set; }
    }

    public class BackendState
    {
        public string TokenKey { get; set; }
        public List<User> Users { get; set; }
        public List<AlarmGroup> AlarmGroups { get; set; }
        public List<Configuration> Configurations { get; set; }
        public List<Place> Places { get; set; }

        public Dictionary<string, string> Passwords = new Dictionary<string, string>();
        public HashSet<string> Withdrawn = new HashSet<string>();
        public List<Alarm> Alarms = new List<Alarm>();
        public List<Location> Locations = new List<Location>();
        public List<AlarmUpdate> AlarmUpdates = new List<AlarmUpdate>();
        public List<Message> Messages = new List<Message>();
        public List<Beacon> Beacons = new List<Beacon>();
        public List<Device> Devices = new List<Device>();
        public List<PassiveAlarm> PassiveAlarms = new List<PassiveAlarm>();
        public List<Settings> Settings = new List<Settings>();
        public List<WorkPlan> WorkPlans = new List<WorkPlan>();
        public List<WorkWeek> WorkWeeks = new List<WorkWeek>();
        public Dictionary<int, List<CreateTriggerViewModel>> Triggers = new Dictionary<int, List<CreateTriggerViewModel>>();

        /// <summary>
        /// The operator may move the server's clock forward, so a timed alarm fires without waiting.
        /// </summary>
        public TimeSpan ClockAdvance;
        public DateTime Now => DateTime.UtcNow + ClockAdvance;

        public static BackendState Load(string path)
        {
            var json = File.ReadAllText(path);
            var state = JsonConvert.DeserializeObject<BackendState>(json);
            foreach (var user in (JArray)JObject.Parse(json)["Users"])
            {
                state.Passwords[(string)user["Id"]] = (string)user["Password"];
            }
            return state;
        }

        public static T Add<T>(List<T> list, T item) where T : Entity
        {
            item.Id = list.Count == 0 ? 1 : list.Max(x => x.Id) + 1;
            list.Add(item);
            return item;
        }

        public User FindUser(string idOrEmail)
        {
            return Users.FirstOrDefault(u => u.Id == idOrEmail || string.Equals(u.Email, idOrEmail, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Stores a location that came inside another record and gives its new id.
        /// </summary>
        public int? AddLocation(Location location)
        {
            if (location == null)
            {
                return null;
            }

            location.Alarms = null;
            return Add(Locations, location).Id;
        }

        public List<string> GroupMates(string userId)
        {
            return AlarmGroups.Where(g => g.AlarmGroupUsers.Any(u => u.UserId == userId))
                .SelectMany(g => g.AlarmGroupUsers.Select(u => u.UserId)).Distinct().ToList();
        }

        public Alarm Full(Alarm alarm)
        {
            if (alarm != null)
            {
                alarm.User = FindUser(alarm.UserId);
                alarm.Location = Locations.FirstOrDefault(l => l.Id == alarm.LocationId);
                alarm.AlarmUpdates = AlarmUpdates.Where(u => u.AlarmId == alarm.Id).Select(Full).ToList();
            }
            return alarm;
        }

        public AlarmUpdate Full(AlarmUpdate update)
        {
            if (update != null)
            {
                update.Alarm = null;
                update.User = FindUser(update.UserId);
                update.Location = Locations.FirstOrDefault(l => l.Id == update.LocationId);
                update.Messages = Messages.Where(m => m.AlarmUpdateId == update.Id).ToList();
            }
            return update;
        }

        public PassiveAlarm Full(PassiveAlarm passiveAlarm)
        {
            if (passiveAlarm != null)
            {
                passiveAlarm.Location = Locations.FirstOrDefault(l => l.Id == passiveAlarm.LocationId);
                passiveAlarm.User = null;
                passiveAlarm.Alarm = null;
            }
            return passiveAlarm;
        }

        /// <summary>
        /// A passive alarm still enabled when its time has passed on the server's clock fires: an
        /// alarm of type Passive is raised for its user at its location.
        /// </summary>
        public void FirePassiveAlarms()
        {
            foreach (var passiveAlarm in PassiveAlarms.Where(p => p.Enabled && p.AlarmId == null && p.TriggerAt <= Now))
            {
                passiveAlarm.AlarmId = Add(Alarms, new Alarm
                {
                    AlarmType = AlarmType.Passive,
                    UserId = passiveAlarm.UserId,
                    LocationId = passiveAlarm.LocationId,
                    Message = passiveAlarm.Message,
                    TimeStamp = passiveAlarm.TriggerAt
                }).Id;
            }
        }
    }
}
