/*
 * Collects a work plan name and, for each checked weekday, a start and end time, then posts the
 * plan through the work plan service. Each weekday checkbox handler calls CheckState with that
 * day's flag, its time label and a day number from 1 for Monday to 7 for Sunday, then flips the
 * flag. CheckState opens two chained time pickers to add a WorkDay to the shared _workDays list,
 * or removes the day's entry when the box is cleared. Save wraps the name, user id and that list
 * in a WorkPlan and closes once the service returns a result.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Autofac;
using IxvoNix.Android.UI.Pickers;
using System;
using System.Collections.Generic;
using System.Linq;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;

namespace IxvoNix.Android
{
    [Activity(Label = "Create Workplan")]
    public class CreateWorkplanActivity : MenuBaseActivity
    {
        /// <summary>
        /// Per-day flags recording whether the day is currently selected. CheckState reads one to
        /// choose between adding and removing, and the day's handler inverts it afterwards.
        /// </summary>
        public bool Monday;
        public bool Tuesday;
        public bool Wednesday;
        public bool Thursday;
        public bool Friday;
        public bool Saturday;
        public bool Sunday;

        private IWorkPlanService _workPlanService;

        private EditText txtWorkplanName;

        private TextView txtMondayTime;
        private TextView txtTuesdayTime;
        private TextView txtWednesdayTime;
        private TextView txtThursdayTime;
        private TextView txtFridayTime;
        private TextView txtSaturdayTime;
        private TextView txtSundayTime;

        private CheckBox chMonday;
        private CheckBox chTuesday;
        private CheckBox chWednesday;
        private CheckBox chThursday;
        private CheckBox chFriday;
        private CheckBox chSaturday;
        private CheckBox chSunday;

        private Button btnCancel;
        private Button btnSave;

        /// <summary>
        /// Working days gathered so far. A WorkDay is appended only when both pickers for a day
        /// have returned, and this same list instance is handed to the WorkPlan on save.
        /// </summary>
        private List<WorkDay> _workDays;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState, Resource.Layout.CreateWorkPlanLayout);
            _workPlanService = MainApplication.Container.Resolve<IWorkPlanService>();

            _workDays = new List<WorkDay>();

            btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
            btnSave = FindViewById<Button>(Resource.Id.btnSave);

            txtMondayTime = FindViewById<TextView>(Resource.Id.txtMondayTime);
            txtTuesdayTime = FindViewById<TextView>(Resource.Id.txtTuesdayTime);
            txtWednesdayTime = FindViewById<TextView>(Resource.Id.txtWednesdayTime);
            txtThursdayTime = FindViewById<TextView>(Resource.Id.txtThursdayTime);
            txtFridayTime = FindViewById<TextView>(Resource.Id.txtFridayTime);
            txtSaturdayTime = FindViewById<TextView>(Resource.Id.txtSaturdayTime);
            txtSundayTime = FindViewById<TextView>(Resource.Id.txtSundayTime);

            txtWorkplanName = FindViewById<EditText>(Resource.Id.txtWorkplanName);

            chMonday = FindViewById<CheckBox>(Resource.Id.chMonday);
            chTuesday = FindViewById<CheckBox>(Resource.Id.chTuesday);
            chWednesday = FindViewById<CheckBox>(Resource.Id.chWednesday);
            chThursday = FindViewById<CheckBox>(Resource.Id.chThursday);
            chFriday = FindViewById<CheckBox>(Resource.Id.chFriday);
            chSaturday = FindViewById<CheckBox>(Resource.Id.chSaturday);
            chSunday = FindViewById<CheckBox>(Resource.Id.chSunday);

            btnCancel.Click += BtnCancel_Click;
            btnSave.Click += BtnSave_ClickAsync;

            chMonday.CheckedChange += ChMonday_CheckedChange;
            chTuesday.CheckedChange += ChTuesday_CheckedChange;
            chWednesday.CheckedChange += ChWednesday_CheckedChange;
            chThursday.CheckedChange += ChThursday_CheckedChange;
            chFriday.CheckedChange += ChFriday_CheckedChange;
            chSaturday.CheckedChange += ChSaturday_CheckedChange;
            chSunday.CheckedChange += ChSunday_CheckedChange;
        }

        /// <summary>
        /// Async void event handler; the button is disabled before the await so a second tap is
        /// ignored while the request runs.
        /// </summary>
        private async void BtnSave_ClickAsync(object sender, EventArgs e)
        {
            btnSave.Enabled = false;
            btnSave.Alpha = 0.5f;

            // Only an exactly empty name stops the save here; the button is restored so the user
            // can type a name and retry.
            if(txtWorkplanName.Text == "")
            {
                btnSave.Enabled = true;
                btnSave.Alpha = 1f;
                return;
            }

            var createWorkPlan = new WorkPlan
            {
                Name = txtWorkplanName.Text,
                UserId = UserInfo.Id,
                WorkDays = _workDays
            };

            // Without a connection nothing is sent and the screen stays open. A null service
            // result likewise keeps it open, while a non-null one closes it.
            if (NetworkHelper.HasInternet())
            {
                var result = await _workPlanService.CreateWorkPlanAsync(createWorkPlan);
                if (result != null)
                {
                    this.Finish();
                }
            }

            btnSave.Enabled = true;
            btnSave.Alpha = 1f;
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.Finish();
        }

        private void ChSunday_CheckedChange(object sender, CheckBox.CheckedChangeEventArgs e)
        {
            // Flipping the flag after CheckState keeps it in step with the box. Tapping an
            // unchecked box runs the add branch with the flag false and leaves it true; the next
            // tap runs the remove branch and leaves it false.
            CheckState(ref Sunday, chSunday, txtSundayTime, 7);
            Sunday = !Sunday;
        }

        private void ChSaturday_CheckedChange(object sender, CheckBox.CheckedChangeEventArgs e)
        {
            CheckState(ref Saturday, chSaturday, txtSaturdayTime, 6);
            Saturday = !Saturday;
        }

        private void ChFriday_CheckedChange(object sender, CheckBox.CheckedChangeEventArgs e)
        {
            CheckState(ref Friday, chFriday, txtFridayTime, 5);
            Friday = !Friday;
        }

        private void ChThursday_CheckedChange(object sender, CheckBox.CheckedChangeEventArgs e)
        {
            CheckState(ref Thursday, chThursday, txtThursdayTime, 4);
            Thursday = !Thursday;
        }

        private void ChWednesday_CheckedChange(object sender, CheckBox.CheckedChangeEventArgs e)
        {
            CheckState(ref Wednesday, chWednesday, txtWednesdayTime, 3);
            Wednesday = !Wednesday;
        }

        private void ChTuesday_CheckedChange(object sender, CheckBox.CheckedChangeEventArgs e)
        {
            CheckState(ref Tuesday, chTuesday, txtTuesdayTime, 2);
            Tuesday = !Tuesday;
        }


        private void ChMonday_CheckedChange(object sender, CheckBox.CheckedChangeEventArgs e)
        {
            CheckState(ref Monday, chMonday, txtMondayTime, 1);
            Monday = !Monday;
        }

        /// <summary>
        /// The ref flag is only read here, never written, because the caller inverts it. Setting
        /// checkBox.Checked to the value the user just gave it changes nothing, so the handler does
        /// not fire again.
        /// </summary>
        private void CheckState(ref bool control, CheckBox checkBox, TextView time, int day)
        {
            TimeSpan fromTime = new TimeSpan();
            TimeSpan toTime = new TimeSpan();

            // Defaults preselected in the two pickers: 09:00 for the start and 17:30 for the end,
            // on today's date.
            var defaultStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 0 , 0, DateTimeKind.Local);
            var defaultStop = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 17, 30, 0, DateTimeKind.Local);
            if (!control)
            {
                checkBox.Checked = true;

                TimePickerFragment.NewInstance(delegate (DateTime dialogTime)
                {
                    fromTime = dialogTime.TimeOfDay;
                    // The hh\:mm format gives the two-digit hours and minutes of the TimeSpan.
                    // Picking 9:00 shows "09:00 - ", and the end picker later appends "17:30".
                    time.Text = fromTime.ToString(@"hh\:mm") + " - ";

                    var frag = TimePickerFragment.NewInstance(delegate (DateTime dt)
                    {
                        toTime = dt.TimeOfDay;
                        time.Text = time.Text + toTime.ToString(@"hh\:mm");

                        // The entry is added only inside the end picker's callback, so a day whose
                        // end time is never chosen stays checked without a WorkDay.
                        _workDays.Add(new WorkDay
                        {
                            Day = day,
                            From = fromTime,
                            To = toTime
                        });
                    }, defaultStop);
                    frag.Show(this.FragmentManager, TimePickerFragment.TAG);
                }, defaultStart).Show(this.FragmentManager, TimePickerFragment.TAG);
            }
            else
            {
                checkBox.Checked = false;
                time.Text = "-";

                // Removes only the first entry with this day number; the label is reset to "-" as
                // the unselected marker.
                _workDays.Remove(_workDays.FirstOrDefault(d => d.Day == day));
            }
        }
    }
}
