/*
 * Lets the user pick which work plan applies to one calendar week, shows that plan's days and
 * hours, and saves the choice to the server and the local database. OnResume first fills the plan
 * spinner from the server, then builds the week spinner and selects the current week. Each week
 * selection looks up the week's plan locally, then on the server, and moves the plan spinner to
 * it; that spinner's handler sets SelectedWorkPlan and redraws the day rows. Save creates or
 * updates the week on the server, copies the week and plan into the local database, and on success
 * replaces the week's reminder triggers before closing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Autofac;
using Newtonsoft.Json;
using IxvoNix.Android.Adapters;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.LocalDatabase;
using IxvoNix.Core.Models;
using IxvoNix.Core.ViewModels;
using static Android.Views.View;

namespace IxvoNix.Android
{
    [Activity(Label = "Work Week")]
    public class WorkingActivity : MenuBaseActivity
    {
        /// <summary>
        /// One flag per weekday, set by Check and cleared by Reset together with the matching
        /// checkbox and time text.
        /// </summary>
        public bool Monday;
        public bool Tuesday;
        public bool Wednesday;
        public bool Thursday;
        public bool Friday;
        public bool Saturday;
        public bool Sunday;
        /// <summary>
        /// Week number last chosen in the week spinner; set in LoadWorkPlanAsync and used as the
        /// week to save.
        /// </summary>
        public int CurrentWeek;

        /// <summary>
        /// Starts as a placeholder with Id -1, the value that every check here treats as no plan
        /// chosen.
        /// </summary>
        WorkPlan SelectedWorkPlan = new WorkPlan { Id = -1, Name = "-1" };

        private IWorkPlanService _workPlanService;
        private IWorkWeekService _workWeekService;
        private ITriggersService _triggersService;

        /// <summary>
        /// Backs the plan spinner, so a spinner position is an index into this list; after an
        /// online load, entry 0 is the '-' placeholder.
        /// </summary>
        private List<WorkPlan> _workPlans = new List<WorkPlan>();
        /// <summary>
        /// Backs the week spinner the same way, so position i holds week i + 1.
        /// </summary>
        private List<Week> Weeks;

        private Spinner _spCurrentWeek;
        private Spinner _spSelectedPlan;

        private TextView _txtMondayTime;
        private TextView _txtTuesdayTime;
        private TextView _txtWednesdayTime;
        private TextView _txtThursdayTime;
        private TextView _txtFridayTime;
        private TextView _txtSaturdayTime;
        private TextView _txtSundayTime;

        private CheckBox _chMonday;
        private CheckBox _chTuesday;
        private CheckBox _chWednesday;
        private CheckBox _chThursday;
        private CheckBox _chFriday;
        private CheckBox _chSaturday;
        private CheckBox _chSunday;

        private Button _btnCancel;
        private Button _btnSave;
        private Button _btnManagePlans;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState, Resource.Layout.activity_workweek);

            // The services are resolved from the application's Autofac container, which throws if
            // a service is not registered there.
            _workPlanService = MainApplication.Container.Resolve<IWorkPlanService>();
            _workWeekService = MainApplication.Container.Resolve<IWorkWeekService>();
            _triggersService = MainApplication.Container.Resolve<ITriggersService>();

            _spCurrentWeek = FindViewById<Spinner>(Resource.Id.spCurrentWeek);
            _spSelectedPlan = FindViewById<Spinner>(Resource.Id.spSelectedPlan);

            _btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
            _btnSave = FindViewById<Button>(Resource.Id.btnSave);
            _btnManagePlans = FindViewById<Button>(Resource.Id.btnManagePlans);

            // Text views
            _txtMondayTime = FindViewById<TextView>(Resource.Id.txtMondayTime);
            _txtTuesdayTime = FindViewById<TextView>(Resource.Id.txtTuesdayTime);
            _txtWednesdayTime = FindViewById<TextView>(Resource.Id.txtWednesdayTime);
            _txtThursdayTime = FindViewById<TextView>(Resource.Id.txtThursdayTime);
            _txtFridayTime = FindViewById<TextView>(Resource.Id.txtFridayTime);
            _txtSaturdayTime = FindViewById<TextView>(Resource.Id.txtSaturdayTime);
            _txtSundayTime = FindViewById<TextView>(Resource.Id.txtSundayTime);

            // Checkboxes
            _chMonday = FindViewById<CheckBox>(Resource.Id.chMonday);
            _chTuesday = FindViewById<CheckBox>(Resource.Id.chTuesday);
            _chWednesday = FindViewById<CheckBox>(Resource.Id.chWednesday);
            _chThursday = FindViewById<CheckBox>(Resource.Id.chThursday);
            _chFriday = FindViewById<CheckBox>(Resource.Id.chFriday);
            _chSaturday = FindViewById<CheckBox>(Resource.Id.chSaturday);
            _chSunday = FindViewById<CheckBox>(Resource.Id.chSunday);

            // Button handlers are attached once here; the spinner handlers are attached in the
            // OnResume helpers instead, where each is removed first.
            _btnCancel.Click += BtnCancel_Click;
            _btnSave.Click += BtnSave_ClickAsync;
            _btnManagePlans.Click += BtnManagePlans_Click;
        }

        protected override async void OnResume()
        {
            base.OnResume();
            // The plan list is loaded before the week spinner selects the current week, so the
            // week's stored plan is found in it.
            await SelectedPlanSpinnerAsync();
            CurrentWeekSpinner();
        }

        #region Events

        void BtnManagePlans_Click(object sender, EventArgs e)
        {
            // With no plan chosen there is nothing to edit, so the tap is ignored.
            if (SelectedWorkPlan.Id == -1)
            {
                return;
            }
            // The plan is passed to the plan screen as a JSON string in the 'WorkPlan' extra.
            String workPlanString = JsonConvert.SerializeObject(SelectedWorkPlan);

            var intent = new Intent(this, typeof(WorkplanActivity));
            intent.PutExtra("WorkPlan", workPlanString);
            StartActivity(intent);

        }

        private async void BtnSave_ClickAsync(object sender, EventArgs e)
        {
            // Offline with no plan chosen, the save is dropped before the button is touched; in
            // every other case the server calls below run.
            if (!NetworkHelper.HasInternet())
            {
                if (SelectedWorkPlan.Id == -1)
                {
                    return;
                }
            }
            // The button is dimmed and disabled while the awaits run, so repeated taps cannot
            // start a second save.
            _btnSave.Enabled = false;
            _btnSave.Alpha = 0.5f;

            // The server is asked whether this user already has an entry for the week: null means
            // create, otherwise update.
            var dbWeek = await _workWeekService.GetWorkWeekForUserAsync(UserInfo.Id, CurrentWeek);
            var saved = false;

            if (dbWeek == null)
            {
                dbWeek = new WorkWeek()
                {
                    UserId = UserInfo.Id,
                    Week = CurrentWeek,
                    WorkPlanId = SelectedWorkPlan.Id
                };
                var result = await _workWeekService.CreateWorkWeekAsync(dbWeek);
                // A true Item2 marks a failed call and shows the no-internet alert; otherwise
                // Item1 is the server's copy of the new week, which carries its Id.
                if (result.Item2)
                {
                    ShowAlert(GetText(Resource.String.error), GetText(Resource.String.noInternet));
                }
                else
                {
                    dbWeek = result.Item1;

                    // The week and plan are mirrored locally, so LoadWorkPlanAsync can later find
                    // the week's plan without the server.
                    await LocalDatabase.AddWorkWeekAsync(dbWeek);
                    await LocalDatabase.AddWorkPlanAsync(SelectedWorkPlan);
                    saved = true;
                }
            }
            else
            {
                dbWeek.WorkPlanId = SelectedWorkPlan.Id;
                var result = await _workWeekService.UpdateWorkWeekAsync(dbWeek);
                // A null result is handled the same way as a failed update.
                if (result != null)
                {
                    if (result.Item2)
                    {
                        ShowAlert(GetText(Resource.String.error), GetText(Resource.String.noInternet));
                    }
                    else
                    {
                        await LocalDatabase.AddWorkWeekAsync(dbWeek);
                        await LocalDatabase.AddWorkPlanAsync(SelectedWorkPlan);
                        saved = true;
                    }
                }
                else
                {
                    ShowAlert(GetText(Resource.String.error), GetText(Resource.String.noInternet));
                }
            }

            // Triggers are renewed only for a saved week. After a failed save the screen still
            // closes, so the error dialog shows on the main screen it was built on.
            if (saved)
            {
                await ConfigureTriggersAsync(dbWeek.Id);
            }

            Finish();

            // Finish only asks the activity to close, so this code still runs and restores the
            // button.
            _btnSave.Enabled = true;
            _btnSave.Alpha = 1f;
        }
        #endregion

        async System.Threading.Tasks.Task ConfigureTriggersAsync(int weekId)
        {
            // The week's old triggers are removed first. New ones are created only if that delete
            // reports success; otherwise an error toast is shown and nothing is created.
            bool deleted = await _triggersService.DeleteAsync(weekId);
            if (deleted)
            {
                var now = DateTime.Now;
                var utc = DateTime.UtcNow;
                // Hours between local time and UTC, rounded, since the two clocks are read a moment
                // apart. For example, 14:30 local and 12:30 UTC give 2. Offsets of half an hour do
                // not fit the whole hours that are sent.
                var hourOffset = (int)Math.Round((now - utc).TotalHours);
                // UserTag is the user name up to its first '@', or the whole name if it has none;
                // for 'sam@host' it is 'sam'.
                var trigger = new CreateTriggerViewModel()
                {
                    UserTag = UserInfo.UserName.Split('@')[0],
                    HoursOffset = hourOffset
                };

                var result = await _triggersService.CreateAsync(weekId, trigger);
                // A failed create shows no message; only success shows the toast.
                if (result)
                {
                    Toast.MakeText(this, GetText(Resource.String.toastRemindersUpdated), ToastLength.Long).Show();
                }
            }
            else
            {
                Toast.MakeText(this, GetText(Resource.String.errorTriggers), ToastLength.Long).Show();
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            Finish();
        }

        private async void LoadWorkPlanAsync(int week)
        {
            // CurrentWeek is set before any await, so Save targets this week even while the
            // lookups below are still running.
            CurrentWeek = week;
            // The local database is tried first, and the server only when it has no entry for the
            // week.
            var localWeek = await LocalDatabase.GetWorkWeekAsync(week);

            if (localWeek != null)
            {
                LoadSelectedWorkPlanAsync(localWeek.WorkPlanId);
            }
            else
            {
                var workPlanId = await GetWorkPlanForWeek(week);
                if (workPlanId != -1)
                {
                    LoadSelectedWorkPlanAsync(workPlanId);
                }
                else
                {
                    // User does not have a workplan for that week
                    // Load Non-defined workplan
                    ResetUI();
                    // With no plan for the week, the day rows are cleared and the spinner moves to
                    // position 0; SelectedWorkPlan then mirrors that entry, which is the '-'
                    // placeholder after an online load.
                    _spSelectedPlan.SetSelection(0);
                    if (_workPlans.Count > 0)
                    {
                        SelectedWorkPlan = _workPlans[0];
                    }
                }
            }
        }

        private void CurrentWeekSpinner()
        {
            // The number of weeks comes from the ISO-style rule, with the first four-day week and
            // Monday as first day. Dec 28 always falls in the year's last week, 52 or 53.
            int year = CultureInfo.InvariantCulture.Calendar.GetYear(DateTime.Now);
            DateTime lastDay = new DateTime(year, 12, 28);
            int totalWeeks = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(lastDay, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);

            var adapterSource = new List<Week>();
            // One entry per week number, named 'KW n | dd.MM - dd.MM', running from the date
            // GetWeekDates returns to six days later.
            for (var id = 1; id <= totalWeeks; id++)
            {
                var firstDayOfweek = DateHelper.GetWeekDates(id);
                adapterSource.Add(new Week
                {
                    Id = id,
                    Name = "KW " + id + " | " + firstDayOfweek.ToString("dd.MM") + " - " + firstDayOfweek.AddDays(6).ToString("dd.MM")
                });
            }

            Weeks = adapterSource;
            var adapter = new WeeksAdapter(this, adapterSource);

            // Each OnResume comes here again; the handler is removed first, so it is added once.
            _spCurrentWeek.ItemSelected -= SpCurrentWeek_ItemSelected;
            _spCurrentWeek.ItemSelected += SpCurrentWeek_ItemSelected;
            // Setting the adapter and then the selection routes the current week through
            // SpCurrentWeek_ItemSelected, which loads that week's plan.
            _spCurrentWeek.Adapter = adapter;

            var week = DateHelper.GetCurrentWeek();
            // If the current week is not in the list, FirstOrDefault gives null and IndexOf gives
            // -1.
            _spCurrentWeek.SetSelection(Weeks.IndexOf(Weeks.FirstOrDefault(w => w.Id == week)));
        }

        private async System.Threading.Tasks.Task SelectedPlanSpinnerAsync()
        {
            List<WorkPlan> result = new List<WorkPlan>();
            // Only an online load rebuilds the plan list and the adapter; offline, _workPlans and
            // the spinner keep what they held before.
            if (NetworkHelper.HasInternet())
            {
                try
                {
                    result = await _workPlanService.GetAllWorkPlansForUserAsync(UserInfo.Id);
                }
                catch (Exception)
                {
                    // Any service error leaves an empty list, so the spinner still gets the '-'
                    // entry.
                    result = new List<WorkPlan>();
                }

                if (result == null)
                {
                    result = new List<WorkPlan>();
                    SelectedWorkPlan = new WorkPlan { Id = -1, Name = "-" };
                }
                // The '-' placeholder is put first, so position 0 means no plan and server plans
                // start at position 1.
                result?.Insert(0, new WorkPlan { Id = -1, Name = "-" });
                _workPlans = result;

                var adapter = new WorkPlanAdapter(this, result);

                _spSelectedPlan.ItemSelected -= SpSelectedPlan_ItemSelected;
                _spSelectedPlan.ItemSelected += SpSelectedPlan_ItemSelected;
                _spSelectedPlan.Adapter = adapter;
            }
            else
            {
                List<WorkPlan> list = new List<WorkPlan>
                {
                    SelectedWorkPlan
                };
                result = list;
            }
        }

        private void SpSelectedPlan_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The position maps straight into _workPlans because the adapter was built from the
            // same list.
            WorkPlan workPlan = _workPlans.ElementAt(e.Position);
            if (workPlan.Id != -1)
            {
                SelectedWorkPlan = workPlan;
                // All rows are cleared before filling, since PopulateCheckBoxes only touches the
                // days present in the plan.
                ResetUI();
                PopulateCheckBoxes(SelectedWorkPlan);
            }
            else
            {
                // Choosing '-' clears the rows but leaves SelectedWorkPlan at its previous plan.
                ResetUI();
            }

        }

        private void SpCurrentWeek_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Week entries are in spinner order, so the position picks the week directly.
            var week = Weeks.ElementAt(e.Position);
            LoadWorkPlanAsync(week.Id);
        }

        private async void LoadSelectedWorkPlanAsync(int workPlanId)
        {
            // The plan is fetched to confirm that it exists; its Id then moves the plan spinner,
            // whose handler takes the matching entry from _workPlans.
            var dbWorkPlan = await GetSelectedWorkPlanAsync(workPlanId);
            if (dbWorkPlan != null)
            {
                _spSelectedPlan.SetSelection(_workPlans.IndexOf(_workPlans.FirstOrDefault(w => w.Id == dbWorkPlan.Id)));
            }
        }

        private async System.Threading.Tasks.Task<WorkPlan> GetSelectedWorkPlanAsync(int workPlanId)
        {
            WorkPlan workPlan;

            // Online, the server copy is returned. If that call throws, the local database copy is
            // used, and null is returned when neither has the plan.
            if (NetworkHelper.HasInternet())
            {
                try
                {
                    workPlan = await _workPlanService.GetWorkPlanAsync(workPlanId);
                    return workPlan;
                }
                catch (Exception)
                {
                }
            }

            var localWorkPlan = await LocalDatabase.GetWorkPlanAsync(workPlanId);
            if (localWorkPlan == null)
            {
                return null;
            }
            workPlan = localWorkPlan;

            return workPlan;
        }

        private async System.Threading.Tasks.Task<int> GetWorkPlanForWeek(int weekNumber)
        {
            try
            {
                // Returns the week's plan Id, or -1 when the server has no entry or the call
                // throws.
                var week = await _workWeekService.GetWorkWeekForUserAsync(UserInfo.Id, weekNumber);
                if (week != null)
                {
                    return week.WorkPlanId;
                }
            }
            catch (Exception)
            {
                return -1;
            }
            return -1;
        }

        private void PopulateCheckBoxes(WorkPlan workPlan)
        {
            // Day numbers 1 to 7 map Monday to Sunday; any other value is skipped.
            foreach (var workDay in workPlan.WorkDays)
            {
                switch (workDay.Day)
                {
                    case 1:
                        Check(_chMonday, _txtMondayTime, workDay, out Monday);
                        break;
                    case 2:
                        Check(_chTuesday, _txtTuesdayTime, workDay, out Tuesday);
                        break;
                    case 3:
                        Check(_chWednesday, _txtWednesdayTime, workDay, out Wednesday);
                        break;
                    case 4:
                        Check(_chThursday, _txtThursdayTime, workDay, out Thursday);
                        break;
                    case 5:
                        Check(_chFriday, _txtFridayTime, workDay, out Friday);
                        break;
                    case 6:
                        Check(_chSaturday, _txtSaturdayTime, workDay, out Saturday);
                        break;
                    case 7:
                        Check(_chSunday, _txtSundayTime, workDay, out Sunday);
                        break;
                }
            }
        }

        private void Check(CheckBox checkBox, TextView time, WorkDay workDay, out bool control)
        {
            checkBox.Checked = true;
            // The row reads 'from - to', with each time written as two-digit hours and minutes.
            time.Text = string.Format("{0} - {1}", workDay.From.ToString(@"hh\:mm"), workDay.To.ToString(@"hh\:mm"));
            control = true;
        }

        /// <summary>
        /// The flag is cleared with its checkbox.
        /// </summary>
        private void Reset(CheckBox checkBox, TextView time, out bool control)
        {
            checkBox.Checked = false;
            // A dash marks a day without hours.
            time.Text = "-";
            control = false;
        }

        private void ResetUI()
        {
            // All seven days are cleared, so no row from a previously shown plan remains.
            Reset(_chMonday, _txtMondayTime, out Monday);
            Reset(_chTuesday, _txtTuesdayTime, out Tuesday);
            Reset(_chWednesday, _txtWednesdayTime, out Wednesday);
            Reset(_chThursday, _txtThursdayTime, out Thursday);
            Reset(_chFriday, _txtFridayTime, out Friday);
            Reset(_chSaturday, _txtSaturdayTime, out Saturday);
            Reset(_chSunday, _txtSundayTime, out Sunday);
        }

        void ShowAlert(String title, String message)
        {
            AlertDialog.Builder builder;
            builder = new AlertDialog.Builder(MainActivity.instance);
            var alert = builder.Create();

            alert.SetTitle(title);
            // SetButton2 adds the dialog's negative button, whose only action is to close the
            // dialog.
            alert.SetButton2("Ok", (c, ev) =>
            {
                alert.Dismiss();
            });
            alert.SetMessage(message);
            alert.Show();
        }
    }
}
