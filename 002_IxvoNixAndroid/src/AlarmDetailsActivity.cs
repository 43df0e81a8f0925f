/*
 * Shows one alarm with its location and its updates, and leads on to the message, map and confirm
 * screens. OnCreate wires the views and the shared update list, and takes only the alarm id from
 * the intent. OnResume then calls LoadAlarmAsync, which fetches the alarm, its location and its
 * updates by that id through the two resolved services and fills the views. The click handlers
 * read the fields that this load sets: _alarm, _location and _alarmUpdates.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Autofac;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using IxvoNix.Android.Adapters;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using IxvoNix.Core.ViewModels;
using LocationModel = IxvoNix.Core.Models.Location;

namespace IxvoNix.Android
{
    /// <summary>
    /// Details of one alarm with its updates. It is started with the alarm as JSON under "Alarm"
    /// (from the inbox) or with its id as JSON under "AlarmId" (from a push message).
    /// </summary>
    [Activity(Label = "Alarm Details")]
    public class AlarmDetailsActivity : BaseActivity
    {
        private IAlarmService _alarmService;
        private IAlarmUpdateService _alarmUpdateService;

        /// <summary>
        /// This is the only value taken from the intent; everything else is fetched again by this
        /// id on each load.
        /// </summary>
        private int _alarmId;
        private Alarm _alarm;
        /// <summary>
        /// Holds the last load's location; it stays null when the service finds none, and
        /// TxtLocation_Click then does nothing.
        /// </summary>
        private LocationModel _location;
        /// <summary>
        /// Created once and never replaced, because the adapter keeps this same list; each load
        /// clears and refills it.
        /// </summary>
        private List<AlarmUpdate> _alarmUpdates = new List<AlarmUpdate>();
        private AlarmUpdatesAdapter _alarmUpdatesAdapter;

        private TextView txtUserName;
        private TextView txtTime;
        private TextView txtMessage;
        private TextView txtStatus;
        private TextView txtLocation;
        private Button btnConfirm;
        private ListView lvUpdates;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // The layout is shown with the up arrow and without the toolbar search.
            base.OnCreate(savedInstanceState, Resource.Layout.AlarmDetailsLayout, true, false);

            toolbarTitle.Text = Title = GetText(Resource.String.alarmDetailsTitle);

            // Both services come from the application's Autofac container rather than being
            // created here.
            _alarmService = MainApplication.Container.Resolve<IAlarmService>();
            _alarmUpdateService = MainApplication.Container.Resolve<IAlarmUpdateService>();

            txtUserName = FindViewById<TextView>(Resource.Id.txtUserName);
            txtTime = FindViewById<TextView>(Resource.Id.txtTime);
            txtMessage = FindViewById<TextView>(Resource.Id.txtMessage);
            txtStatus = FindViewById<TextView>(Resource.Id.txtStatus);
            txtLocation = FindViewById<TextView>(Resource.Id.txtLocation);
            btnConfirm = FindViewById<Button>(Resource.Id.btnConfirm);
            lvUpdates = FindViewById<ListView>(Resource.Id.lvUpdates);

            // The adapter shares _alarmUpdates, so a reload shows after NotifyDataSetChanged.
            _alarmUpdatesAdapter = new AlarmUpdatesAdapter(this, _alarmUpdates);
            lvUpdates.Adapter = _alarmUpdatesAdapter;

            lvUpdates.ItemClick += LvUpdates_ItemClick;
            txtLocation.Click += TxtLocation_Click;
            btnConfirm.Click += BtnConfirm_Click;

            // Coming from the inbox, the extra holds a whole AlarmViewModel and only its Id is
            // kept. Coming from a push message, "AlarmId" holds the id as JSON, so the text "42"
            // gives 42.
            var alarmJson = Intent.GetStringExtra("Alarm");
            _alarmId = alarmJson != null
                ? JsonConvert.DeserializeObject<AlarmViewModel>(alarmJson).Id
                : JsonConvert.DeserializeObject<int>(Intent.GetStringExtra("AlarmId"));
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Reloads on every resume, so a confirmation or reply sent from the next screen shows.
            LoadAlarmAsync();
        }

        /// <summary>
        /// This is async void and started without await from OnResume, so the three fetches run in
        /// order after OnResume returns. A null alarm ends the load early and leaves the views and
        /// the update list as they were.
        /// </summary>
        private async void LoadAlarmAsync()
        {
            _alarm = await _alarmService.GetAlarmAsync(_alarmId);
            if (_alarm == null)
            {
                return;
            }

            txtUserName.Text = GetString(Resource.String.AlarmFrom, _alarm.User?.ToString());
            // The time is converted to local time and shown as day/month and 24-hour time.
            // BtnConfirm_Click passes this exact text on.
            txtTime.Text = _alarm.TimeStamp.ToLocalTime().ToString("dd/MM HH:mm");
            txtMessage.Text = _alarm.Message;
            // The status line appears only for terminated alarms.
            txtStatus.Visibility = _alarm.WasTerminated ? ViewStates.Visible : ViewStates.Gone;
            // Only other users' open alarms can be confirmed.
            btnConfirm.Visibility = _alarm.UserId != UserInfo.Id && !_alarm.WasTerminated ? ViewStates.Visible : ViewStates.Gone;

            _location = await _alarmService.GetAlarmLocationAsync(_alarmId);
            // A null location leaves the address text empty.
            txtLocation.Text = _location?.Address;

            var alarmUpdates = await _alarmUpdateService.GetAlarmUpdatesAsync(_alarmId);
            // The list is cleared before refilling so that repeated resumes don't duplicate rows;
            // a null result leaves the list empty.
            _alarmUpdates.Clear();
            if (alarmUpdates != null)
            {
                _alarmUpdates.AddRange(alarmUpdates);
            }
            _alarmUpdatesAdapter.NotifyDataSetChanged();
        }

        private void LvUpdates_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var intent = new Intent(this, typeof(MessageActivity));
            // Position indexes _alarmUpdates because the adapter was built on that same list; the
            // tapped update goes to the message screen as JSON.
            intent.PutExtra("AlarmUpdate", JsonConvert.SerializeObject(_alarmUpdates[e.Position]));
            StartActivity(intent);
        }

        private void TxtLocation_Click(object sender, EventArgs e)
        {
            // Without a known location there is nothing to show on the map.
            if (_location != null)
            {
                var intent = new Intent(this, typeof(FullMapActivity));
                // Only the coordinates reach the map, as a Geolocator Position serialized to JSON.
                intent.PutExtra("Location", JsonConvert.SerializeObject(new Position(_location.Latitude, _location.Longitude)));
                StartActivity(intent);
            }
        }

        private void BtnConfirm_Click(object sender, EventArgs e)
        {
            var intent = new Intent(this, typeof(ConfirmActivity));
            // The confirm screen gets the id, the location as JSON (the text "null" when none was
            // found), the time text as shown and the message.
            intent.PutExtra("AlarmId", _alarm.Id);
            intent.PutExtra("AlarmLocation", JsonConvert.SerializeObject(_location));
            intent.PutExtra("AlarmTimeStamp", txtTime.Text);
            intent.PutExtra("AlarmMessage", _alarm.Message);
            StartActivity(intent);
        }
    }
}
