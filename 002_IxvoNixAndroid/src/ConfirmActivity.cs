/*
 * Shows an alarm passed in through the starting intent and lets the user confirm it by sending an
 * approval update. OnCreate resolves the alarm update and location services from the application
 * container, binds the views and reads the alarm id, JSON location, timestamp and message from the
 * intent extras. The send button calls ConfirmSelectedAlarm, which gets the device position,
 * measures its distance to the alarm location and posts an AlarmUpdate. The screen closes once the
 * service returns a result.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Autofac;
using Newtonsoft.Json;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using IxvoNix.Core.Models.Enums;
using LocationModel = IxvoNix.Core.Models.Location;
using Android.Locations;

namespace IxvoNix.Android
{
    [Activity(Label = "Confirmation")]
    public class ConfirmActivity : BaseActivity
    {
        /// <summary>
        /// Alarm being confirmed; it is overwritten in OnCreate from the "AlarmId" extra and copied
        /// into the posted update.
        /// </summary>
        private int _alarmId = -1;
        private IAlarmUpdateService _alarmUpdateService;
        private ILocationService _locationService;
        /// <summary>
        /// Alarm position deserialized from the "AlarmLocation" JSON extra; ConfirmSelectedAlarm
        /// measures the user's distance against it.
        /// </summary>
        private LocationModel _alarmLocation;

        private TextView txtMessage;
        private TextView txtTime;
        private Button btnSend;
        private EditText txtComment;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState, Resource.Layout.ConfirmLayout);

            toolbarTitle.Text = Title = GetText(Resource.String.confirmTitle);

            _alarmUpdateService = MainApplication.Container.Resolve<IAlarmUpdateService>();
            _locationService = MainApplication.Container.Resolve<ILocationService>();

            txtMessage = FindViewById<TextView>(Resource.Id.txtMessage);
            txtTime = FindViewById<TextView>(Resource.Id.txtTime);
            btnSend = FindViewById<Button>(Resource.Id.btnSend);
            txtComment = FindViewById<EditText>(Resource.Id.txtComment);
        
            btnSend.Click += BtnSend_Click;

            // All four extras are read without checks, so the starting intent must carry them. The
            // location extra has to be JSON that deserializes to the core Location model.
            _alarmId = this.Intent.Extras.GetInt("AlarmId");
            var location = this.Intent.Extras.GetString("AlarmLocation");
            var timestamp = this.Intent.Extras.GetString("AlarmTimeStamp");
            var message = this.Intent.Extras.GetString("AlarmMessage");
            _alarmLocation = JsonConvert.DeserializeObject<LocationModel>(location);
            txtTime.Text = timestamp;
            txtMessage.Text = message;
        }
        private void BtnSend_Click(object sender, EventArgs e)
        {
            // Disabling the button blocks a second confirmation while one is in flight.
            // ConfirmSelectedAlarm enables it again when nothing was sent.
            btnSend.Enabled = false;
            // The faded alpha is the visual cue for the disabled state and is reset to 1 when
            // ConfirmSelectedAlarm finishes.
            btnSend.Alpha = 0.5f;

            ConfirmSelectedAlarm();
        }

        /// <summary>
        /// Runs as async void from the click handler, so the caller does not wait; the button stays
        /// disabled across both awaits.
        /// </summary>
        public async void ConfirmSelectedAlarm()
        {
            var currentLocation = await _locationService.GetCurrentLocation();
            if(currentLocation != null)
            {
                // Both points are wrapped in Android Location objects only to use DistanceTo,
                // which gives the straight-line distance in meters.
                var androidLocation = new global::Android.Locations.Location("Current Location")
                {
                    Latitude = currentLocation.Latitude,
                    Longitude = currentLocation.Longitude
                };

                // Stays 0 when no alarm location was deserialized, so the update then reports zero
                // distance.
                double distentce = 0;
                if(_alarmLocation?.Latitude != null)
                {
                    var location = new global::Android.Locations.Location("Alarm Location")
                    {
                        Latitude = _alarmLocation.Latitude,
                        Longitude = _alarmLocation.Longitude
                    };

                    distentce = androidLocation.DistanceTo(location);
                }

                var update = new AlarmUpdate
                {
                    AlarmId = _alarmId,
                    Location = new LocationModel
                    {
                        Name = UserInfo.Name + "'s location",
                        Latitude = currentLocation.Latitude,
                        Longitude = currentLocation.Longitude,
                        Distance = distentce
                    },
                    Message = txtComment.Text,
                    TimeStamp = DateTime.Now,
                    UserId = UserInfo.Id,
                    UpdateType = AlarmUpdateType.Approve,
                    IsFromStationaryDevice = false,
                    UserName = UserInfo.Name,
                    LocationName = UserInfo.Name + "'s location",
                    ClientId = SettingsHelper.ClientId
                };

                // A null result leaves the screen open for another try.
                var result = await _alarmUpdateService.CreateAlarmUpdateAsync(update);
                if(result != null)
                {
                    Finish();
                }
            }
            else
            {
                // Without a current position nothing is sent, and the toast tells the user that
                // location is unavailable.
                Toast.MakeText(this, GetText(Resource.String.location_disabled), ToastLength.Long).Show();
            }
            // Reached on every path, including after Finish and after the location failure, so a
            // later tap can retry.
            btnSend.Enabled = true;
            btnSend.Alpha = 1f;
        }
    }
}
