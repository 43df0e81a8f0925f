/*
 * Each public method hands a small SQLite job to Run, which runs it on a pool thread under one
 * lock with a fresh connection, so jobs never overlap. Core models are cast to table rows on the
 * way in and back on the way out. Locations sit in their own table: they are saved alongside an
 * alarm and looked up by LocationId on reading. The active and passive alarms share one table,
 * told apart by the Passive flag. CreateDb has to have run before the other methods find their
 * tables.
 */
using Newtonsoft.Json;
using IxvoNix.Core.Helpers;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxvoNix.Core.LocalDatabase
{
    /// <summary>
    /// The phone's local store at SettingsHelper.DbFilePath: the raised active alarm, a fired
    /// passive alarm, the running passive alarm, work weeks and plans, and push tags. It hands out
    /// core models.
    /// </summary>
    public static class LocalDatabase
    {
        /// <summary>
        /// A single lock guards every connection, so no read or write runs beside another in this
        /// process.
        /// </summary>
        private static readonly object DbLock = new object();

        /// <summary>
        /// CreateTable creates only the missing tables, so this can run on every start.
        /// </summary>
        public static Task CreateDb()
        {
            return Run(db =>
            {
                db.CreateTable<Models.Alarm>();
                db.CreateTable<Models.Location>();
                db.CreateTable<Models.PassiveAlarm>();
                db.CreateTable<Models.WorkWeek>();
                db.CreateTable<Models.WorkPlan>();
                db.CreateTable<Models.Tag>();
                return true;
            });
        }

        #region Alarms
        /// <summary>
        /// Each public pair shares one implementation with the Passive flag fixed: false for the
        /// raised active alarm, true for a fired passive alarm.
        /// </summary>
        public static Task<bool> SetAlarmAsync(Core.Models.Alarm alarm) => SetAlarmAsync(alarm, false);
        public static Task<Core.Models.Alarm> GetAlarmAsync() => GetAlarmAsync(false);
        public static Task RemoveAlarmAsync() => RemoveAlarmAsync(false);

        public static Task<bool> SetPassiveAlarmAsync(Core.Models.Alarm alarm) => SetAlarmAsync(alarm, true);
        public static Task<Core.Models.Alarm> GetPassiveAlarmAsync() => GetAlarmAsync(true);
        public static Task RemovePassiveAlarmAsync() => RemoveAlarmAsync(true);

        private static Task<bool> SetAlarmAsync(Core.Models.Alarm alarm, bool passive)
        {
            return Run(db =>
            {
                // Deleting by flag first keeps at most one row of each kind, even when the new
                // alarm has a different key from the old one.
                db.Table<Models.Alarm>().Delete(a => a.Passive == passive);
                var row = (Models.Alarm)alarm;
                row.Passive = passive;
                // The alarm's location, if it has one, is written to its own table before the
                // alarm row.
                SaveLocation(db, alarm.Location);
                // A positive insert count gives true.
                return db.InsertOrReplace(row) > 0;
            });
        }

        private static Task<Core.Models.Alarm> GetAlarmAsync(bool passive)
        {
            return Run(db =>
            {
                var row = db.Table<Models.Alarm>().FirstOrDefault(a => a.Passive == passive);
                if (row == null)
                {
                    return null;
                }

                var alarm = (Core.Models.Alarm)row;
                // The location is rebuilt from its own table; a null id or a missing row gives
                // null.
                alarm.Location = FindLocation(db, row.LocationId);
                return alarm;
            });
        }

        private static Task RemoveAlarmAsync(bool passive)
        {
            // Removing a kind that isn't stored is not an error.
            return Run(db => db.Table<Models.Alarm>().Delete(a => a.Passive == passive));
        }
        #endregion

        #region Current passive alarm
        public static Task<bool> SetCurrentPassiveAlarmAsync(Core.Models.PassiveAlarm passiveAlarm)
        {
            return Run(db =>
            {
                // Only one running passive alarm is kept, so any earlier one is removed.
                db.DeleteAll<Models.PassiveAlarm>();
                SaveLocation(db, passiveAlarm.Location);
                // A plain Insert is enough because the table was just emptied.
                return db.Insert((Models.PassiveAlarm)passiveAlarm) > 0;
            });
        }

        public static Task<Core.Models.PassiveAlarm> GetCurrentPassiveAlarmAsync()
        {
            return Run(db =>
            {
                var row = db.Table<Models.PassiveAlarm>().FirstOrDefault();
                if (row == null)
                {
                    return null;
                }

                var passiveAlarm = (Core.Models.PassiveAlarm)row;
                passiveAlarm.Location = FindLocation(db, row.LocationId);
                return passiveAlarm;
            });
        }

        public static Task RemoveCurrentPassiveAlarmAsync()
        {
            return Run(db => db.DeleteAll<Models.PassiveAlarm>());
        }
        #endregion

        #region Work weeks and plans
        public static Task<bool> AddWorkWeekAsync(Core.Models.WorkWeek workWeek)
        {
            return Run(db =>
            {
                // A null week stores nothing and returns false.
                if (workWeek == null)
                {
                    return false;
                }

                // Rows match by week number, so adding week 12 again replaces the earlier week 12.
                db.Table<Models.WorkWeek>().Delete(w => w.Week == workWeek.Week);
                return db.InsertOrReplace((Models.WorkWeek)workWeek) > 0;
            });
        }

        public static Task<Core.Models.WorkWeek> GetWorkWeekAsync(int week)
        {
            return Run(db =>
            {
                var row = db.Table<Models.WorkWeek>().FirstOrDefault(w => w.Week == week);
                return row == null ? null : (Core.Models.WorkWeek)row;
            });
        }

        public static Task<bool> AddWorkPlanAsync(Core.Models.WorkPlan workPlan)
        {
            return Run(db =>
            {
                if (workPlan == null)
                {
                    return false;
                }

                // WorkDays is stored as JSON text in one column; GetWorkPlanAsync parses it back.
                return db.InsertOrReplace(new Models.WorkPlan
                {
                    Id = workPlan.Id,
                    Name = workPlan.Name,
                    UserId = workPlan.UserId,
                    WorkDays = JsonConvert.SerializeObject(workPlan.WorkDays)
                }) > 0;
            });
        }

        public static Task<Core.Models.WorkPlan> GetWorkPlanAsync(int id)
        {
            return Run(db =>
            {
                // Find looks up the primary key; an unknown id gives null.
                var row = db.Find<Models.WorkPlan>(id);
                if (row == null)
                {
                    return null;
                }

                // The JSON text "null" comes back as an empty day list rather than null.
                return new Core.Models.WorkPlan
                {
                    Id = row.Id,
                    Name = row.Name,
                    UserId = row.UserId,
                    WorkDays = JsonConvert.DeserializeObject<List<Core.Models.WorkDay>>(row.WorkDays) ?? new List<Core.Models.WorkDay>()
                };
            });
        }
        #endregion

        #region Tags
        public static Task<List<string>> GetTags()
        {
            return Run(db => db.Table<Models.Tag>().ToList().Select(t => t.Name).ToList());
        }

        public static Task AddTag(string tag)
        {
            // Name is the key (RemoveTag deletes by it), so adding the same tag twice keeps one
            // row.
            return Run(db => db.InsertOrReplace(new Models.Tag { Name = tag }));
        }

        public static Task RemoveTag(string tag)
        {
            // An absent tag deletes nothing.
            return Run(db => db.Delete<Models.Tag>(tag));
        }
        #endregion

        private static void SaveLocation(SQLiteConnection db, Core.Models.Location location)
        {
            if (location != null)
            {
                // A stored location with the same key is replaced, so saving the same place again
                // updates it.
                db.InsertOrReplace((Models.Location)location);
            }
        }

        private static Core.Models.Location FindLocation(SQLiteConnection db, int? locationId)
        {
            // A null id skips the lookup.
            var row = locationId == null ? null : db.Find<Models.Location>(locationId.Value);
            return row == null ? null : (Core.Models.Location)row;
        }

        /// <summary>
        /// Each call opens the file anew, so a database that login deleted and made again is the
        /// one used.
        /// </summary>
        private static Task<T> Run<T>(Func<SQLiteConnection, T> action)
        {
            // Task.Run keeps file I/O off the caller's thread; the lock inside then runs jobs one
            // at a time.
            return Task.Run(() =>
            {
                lock (DbLock)
                {
                    // The connection is disposed after each job, which closes the file.
                    using (var db = new SQLiteConnection(SettingsHelper.DbFilePath))
                    {
                        return action(db);
                    }
                }
            });
        }
    }
}
