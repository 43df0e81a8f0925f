/*
 * Collects the inputs for a new passive alarm: a location, a duration and an optional comment. The
 * location starts as the device's current position, fetched asynchronously at startup. The user
 * can replace it through PassiveLocationActivity, whose result arrives in OnActivityResult under
 * request code 0. Continue packs the inputs into a PassiveAlarm and passes it as JSON to
 * DetailsPassiveAlarmActivity under request code 100. If that screen returns Canceled, this one
 * finishes as well. SelectedLocation is shared between the startup lookup and the user's pick, so
 * the ordering checks in GetCurrentLocation keep a manual choice from being overwritten.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Autofac;
using Plugin.Geolocator.Abstractions;
using Newtonsoft.Json;
using IxvoNix.Android.UI.Pickers;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using System;

namespace IxvoNix.Android
{
    [Activity(Label = "Create Passive Alarm")]
    public class NewPassiveActivity : BaseActivity
    {
        private Button btnCancel;
        private Button btnContinue;
        private Button btnLocation;
        private Button btnDuration;
        private EditText txtComment;

        /// <summary>
        /// This stays zero until a time is picked, and a zero duration blocks Continue.
        /// </summary>
        public TimeSpan Timer;

        private IAlarmService _alarmService;
        private ILocationService _locationService;

        /// <summary>
        /// This is null until the startup lookup or a picked location sets it, and Continue
        /// requires it.
        /// </summary>
        private Position SelectedLocation;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState, Resource.Layout.NewPassiveLayout);
            _alarmService = MainApplication.Container.Resolve<IAlarmService>();
            _locationService = MainApplication.Container.Resolve<ILocationService>();

            btnCancel = FindViewById<Button>(Resource.Id.btnCancel);
            btnContinue = FindViewById<Button>(Resource.Id.btnContinue);
            btnLocation = FindViewById<Button>(Resource.Id.btnLocation);
            btnDuration = FindViewById<Button>(Resource.Id.btnDuration);
            txtComment = FindViewById<EditText>(Resource.Id.txtComment);

            btnCancel.Click += BtnCancel_Click;
            btnContinue.Click += BtnContinue_Click;
            btnLocation.Click += BtnLocation_Click;
            btnDuration.Click += BtnDuration_Click;

            // This is not awaited, so the position may arrive after the user has already picked a
            // location.
            GetCurrentLocation();         
        }

        private void BtnDuration_Click(object sender, EventArgs e)
        {
            // The picker opens at 00:01 today, which is the shortest non-zero duration.
            DateTime defaultValue = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 1, 0, DateTimeKind.Local);

            var timer = TimePickerFragment.NewInstance(delegate (DateTime time)
            {
                btnDuration.Text = time.ToShortTimeString();
                // The picked clock time is read as a duration: choosing 01:30 gives 1 h 30 min,
                // and choosing 00:00 gives zero, which Continue rejects.
                this.Timer = time.TimeOfDay;
            }, defaultValue);

            timer.Show(FragmentManager, TimePickerFragment.TAG);
        }

        private void BtnLocation_Click(object sender, EventArgs e)
        {
            Intent changeLocationIntent = new Intent(this, typeof(PassiveLocationActivity));
            // Request code 0 is matched in OnActivityResult to read the chosen coordinates.
            this.StartActivityForResult(changeLocationIntent, 0);
        }

        private void BtnContinue_Click(object sender, EventArgs e)
        {
            var timer = this.Timer;

            // With no location or a zero duration, the tap does nothing and shows no message.
            if (this.SelectedLocation != null && timer.TotalMinutes > 0)
            {
                // Address is taken from the button's text, so it holds the button's existing label
                // if the address lookup has not finished yet.
                PassiveAlarm newAlarm = new PassiveAlarm
                {
                    UserId = UserInfo.Id,
                    DateTime = DateTime.Now,
                    Timer = timer,
                    Location = new Core.Models.Location
                    {
                        Latitude = SelectedLocation.Latitude,
                        Longitude = SelectedLocation.Longitude,
                        Address = btnLocation.Text
                    },
                    Message = txtComment.Text,
                    Enabled = true
                };

                try
                {
                    var passiveAlarm = JsonConvert.SerializeObject(newAlarm);

                    Intent detailsIntent = new Intent(this, typeof(DetailsPassiveAlarmActivity));
                    detailsIntent.PutExtra("PassiveAlarm", passiveAlarm);
                    this.StartActivityForResult(detailsIntent, 100);
                }
                catch (Exception ex)
                {
                    // A serialization or launch failure is only logged, and the screen stays open.
                    global::Android.Util.Log.Error("NewPassiveActivity", ex.Message);
                }
            }
        }
        
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.Finish();
        }

        private async void GetCurrentLocation()
        {
            var position = await _locationService.GetCurrentLocation();
            // A location the user picked meanwhile is kept.
            if (this.SelectedLocation != null)
            {
                return;
            }
            this.SelectedLocation = position;
            var txtAddress = await _locationService.GetAddressForPositionAsync(position);
            // The user may pick a location while the address lookup is awaited, so the label is
            // set only if SelectedLocation is still this same object.
            if (this.SelectedLocation == position)
            {
                btnLocation.Text = txtAddress;
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Only an Ok result from the location picker changes the location.
            if (requestCode == 0)
            {
                if (resultCode == Result.Ok)
                {
                    ProcessLocationAsync(data);
                }
            }
            else if(requestCode == 100)
            {
                // A Canceled result from the details screen closes this screen too, and any other
                // result leaves it open.
                if(resultCode == Result.Canceled)
                {
                    this.Finish();
                }
            }
        }

        private async void ProcessLocationAsync(Intent data)
        {
            // Missing extras default to 0, which gives the position (0, 0).
            var lat = data.GetDoubleExtra("latitude", 0);
            var lon = data.GetDoubleExtra("longitude", 0);

            // This is set before the await, so a pending startup lookup finds it non-null and
            // keeps the user's choice.
            this.SelectedLocation = new Position(lat, lon);

            var address = await _locationService.GetAddressForPositionAsync(this.SelectedLocation);
            btnLocation.Text = address;
        }
    }
}
