/*
 * Lets the user choose which weekdays they work and saves them as a work plan for the current
 * week. The start and end times come from the previous screen as JSON strings in the intent
 * extras. Each checkbox handler calls CheckState, which flips that day's flag and adds or removes
 * a WorkDay carrying the shared From and To times. On Finish, the plan is created through the work
 * plan service, and the user's work week is created or updated to point at it. Both are then
 * written to the local database, and the app moves to the main screen when the plan insert
 * succeeds.
 */
using System;
using Android.App;
using System.Collections.Generic;
using Android.Widget;
using IxvoNix.Core.Models;
using Android.OS;
using Newtonsoft.Json;
using IxvoNix.Core.Interfaces;
using Android.Content;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.LocalDatabase;
using System.Linq;
using Autofac;

namespace IxvoNix.Android
{
    [Activity(Label = "Setup")]
    public class WorkingDaysActivity : BaseActivity
    {
        /// <summary>
        /// Filled only by CheckState, and handed to the new WorkPlan as is, so entries appear in
        /// the order the boxes were ticked.
        /// </summary>
        public List<WorkDay> WorkDays;

        /// <summary>
        /// Parsed once in OnCreate and copied into every WorkDay added afterwards, so all selected
        /// days share the same hours.
        /// </summary>
        public TimeSpan From { get; internal set; }
        public TimeSpan To { get; internal set; }

        Button btnBack;
        Button btnFinish;

        CheckBox cbMonday;
        CheckBox cbTuesday;
        CheckBox cbWednesday;
        CheckBox cbThursday;
        CheckBox cbFriday;
        CheckBox cbSaturday;
        CheckBox cbSunday;

        /// <summary>
        /// Each flag records what CheckState last stored for its box; it is passed by ref so
        /// CheckState can flip it.
        /// </summary>
        public bool Monday;
        public bool Tuesday;
        public bool Wednesday;
        public bool Thursday;
        public bool Friday;
        public bool Saturday;
        public bool Sunday;

        IWorkPlanService _workPlanService;
        IWorkWeekService _workWeekService;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState, Resource.Layout.WorkDaysSetupView, false, false);

            _workPlanService = MainApplication.Container.Resolve<IWorkPlanService>();
            _workWeekService = MainApplication.Container.Resolve<IWorkWeekService>();

            btnBack = FindViewById<Button>(Resource.Id.btnBack);
            btnFinish = FindViewById<Button>(Resource.Id.btnFinish);

            cbMonday = FindViewById<CheckBox>(Resource.Id.cbMonday);
            cbTuesday = FindViewById<CheckBox>(Resource.Id.cbTueday);
            cbWednesday = FindViewById<CheckBox>(Resource.Id.cbWednesday);
            cbThursday = FindViewById<CheckBox>(Resource.Id.cbThursday);
            cbFriday = FindViewById<CheckBox>(Resource.Id.cbFriday);
            cbSaturday = FindViewById<CheckBox>(Resource.Id.cbSaturday);
            cbSunday = FindViewById<CheckBox>(Resource.Id.cbSunday);

            btnBack.Click += BtnBack_Click;
            btnFinish.Click += BtnFinish_ClickAsync;

            cbMonday.CheckedChange += CbMonday_CheckedChange;
            cbTuesday.CheckedChange += CbTuesday_CheckedChange;
            cbWednesday.CheckedChange += CbWednesday_CheckedChange;
            cbThursday.CheckedChange += CbThursday_CheckedChange;
            cbFriday.CheckedChange += CbFriday_CheckedChange;
            cbSaturday.CheckedChange += CbSaturday_CheckedChange;
            cbSunday.CheckedChange += CbSunday_CheckedChange;

            // The extra holds a JSON-encoded string, so it is deserialized before parsing; for
            // example "\"08:30\"" becomes "08:30", then a TimeSpan of 8 hours 30 minutes.
            var fromJson = Intent.Extras.GetString(GetText(Resource.String.alarm_from));
            From = TimeSpan.Parse(JsonConvert.DeserializeObject<string>(fromJson));

            var toJson = Intent.Extras.GetString(GetText(Resource.String.alarm_to));
            To = TimeSpan.Parse(JsonConvert.DeserializeObject<string>(toJson));

            WorkDays = new List<WorkDay>();
        }

        private void CbSunday_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Sunday is 7, so days run from Monday 1 to Sunday 7, unlike DayOfWeek where Sunday is
            // 0.
            CheckState(ref Sunday, cbSunday, 7);
        }

        private void CbSaturday_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            CheckState(ref Saturday, cbSaturday, 6);
        }

        private void CbFriday_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            CheckState(ref Friday, cbFriday, 5);
        }

        private void CbThursday_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            CheckState(ref Thursday, cbThursday, 4);
        }

        private void CbWednesday_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            CheckState(ref Wednesday, cbWednesday, 3);
        }

        private void CbTuesday_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            CheckState(ref Tuesday, cbTuesday, 2);
        }

        private void CbMonday_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            CheckState(ref Monday, cbMonday, 1);
        }

        private async void BtnFinish_ClickAsync(object sender, EventArgs e)
        {
            // Disabled and dimmed while the awaits run, so repeated taps cannot start a second
            // plan creation.
            btnFinish.Enabled = false;
            btnFinish.Alpha = 0.5f;

            var currentWeek = DateHelper.GetCurrentWeek();
            var workPlan = new WorkPlan
            {
                Name = this.GetString(Resource.String.plan_info_info, currentWeek),
                UserId = UserInfo.Id,
                WorkDays = WorkDays
            };

            // Fetched before the plan is created; a null result means the user has no work week
            // for this week yet.
            var weekResult = await _workWeekService.GetWorkWeekForUserAsync(UserInfo.Id, currentWeek);

            var result = await _workPlanService.CreateWorkPlanAsync(workPlan);

            // A null Item1 means the plan was not created; the method then skips everything and
            // only re-enables the button.
            if (result.Item1 != null)
            {
                if (weekResult == null)
                {
                    weekResult = new WorkWeek
                    {
                        UserId = UserInfo.Id,
                        Week = currentWeek,
                        WorkPlanId = result.Item1.Id
                    };
                    // The week returned by the service replaces the draft, so the locally stored
                    // copy is the created one.
                    weekResult = (await _workWeekService.CreateWorkWeekAsync(weekResult)).Item1;
                }
                else
                {
                    weekResult.WorkPlanId = result.Item1.Id;
                    await _workWeekService.UpdateWorkWeekAsync(weekResult);
                }

                // Only the plan insert result decides whether to navigate.
                var insertedWebPlan = await LocalDatabase.AddWorkWeekAsync(weekResult);
                var insertedWorkPlan = await LocalDatabase.AddWorkPlanAsync(result.Item1);
                if (insertedWorkPlan)
                {
                    Intent intent = new Intent(this, typeof(MainActivity));
                    // ClearTask with NewTask leaves MainActivity alone in the task, so Back cannot
                    // return to this setup screen.
                    intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    StartActivity(intent);
                }
            }

            btnFinish.Enabled = true;
            btnFinish.Alpha = 1f;

        }
        private void BtnBack_Click(object sender, EventArgs e)
        {
            // Returns to the previous screen and discards the selected days.
            Finish();
        }

        /// <summary>
        /// Uses the flag rather than the box state: tapping Monday with the flag false checks the
        /// box, adds WorkDay {Day = 1}, and sets the flag true. A second tap unchecks it, removes
        /// day 1, and sets the flag false.
        /// </summary>
        private void CheckState(ref bool control, CheckBox checkBox, int day)
        {
            if (!control)
            {
                checkBox.Checked = true;
                WorkDays.Add(new WorkDay { Day = day, From = this.From, To = this.To });
            }
            else
            {
                checkBox.Checked = false;
                // If no entry matches, FirstOrDefault yields null and Remove finds nothing to
                // remove.
                WorkDays.Remove(WorkDays.FirstOrDefault(d => d.Day == day));
            }
            control = !control;
        }

    }
}
