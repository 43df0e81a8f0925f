/*
 * Shows one alarm update on a screen with a map, the time since the alarm, its message, the
 * accepting user, and call and text buttons. OnCreate loads the update and asks for the map.
 * OnMapReady then runs ShowInformationsAsync off the UI thread; it fills the texts and calls
 * MarkLocation. Every view or map change from there is posted back with RunOnUiThread.
 */
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;
using Autofac;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace IxvoNix.Android
{
    [Activity(Label = "Active Alarm Details")]
    public class ActiveAlarmDetailsActivity : BaseActivity, IOnMapReadyCallback, GoogleMap.IOnMapClickListener
    {
        private ILocationService _locationService;
        private IAlarmService _alarmService;
        private IAlarmUpdateService _alarmUpdateService;
        private GoogleMap _googleMap;
        /// <summary>
        /// Set once in OnCreate. The buttons, the map callbacks and OnSaveInstanceState all read
        /// it.
        /// </summary>
        private AlarmUpdate _alarmUpdate;
        private TextView _txtMessage;
        private TextView _txtTime;
        private TextView _txtAcceptedBy;
        private TextView _txtETA;
        private ImageButton _btnCall;
        private ImageButton _btnMessage;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState, Resource.Layout.ActivityActiveAlarmDetails, true, false);
            _locationService = MainApplication.Container.Resolve<ILocationService>();
            _alarmService = MainApplication.Container.Resolve<IAlarmService>();
            _alarmUpdateService = MainApplication.Container.Resolve<IAlarmUpdateService>();

            _txtMessage = FindViewById<TextView>(Resource.Id.txtMessage);
            _txtTime = FindViewById<TextView>(Resource.Id.txtTime);
            _txtAcceptedBy = FindViewById<TextView>(Resource.Id.txtAcceptedBy);
            _txtETA = FindViewById<TextView>(Resource.Id.txtETA);
            _btnCall = FindViewById<ImageButton>(Resource.Id.btnCall);
            _btnMessage = FindViewById<ImageButton>(Resource.Id.btnMessage);

            _btnCall.Click += BtnCall_Click;
            _btnMessage.Click += BtnMessage_Click;

            // The extra is removed after parsing so it is not carried along with the intent once
            // it has been read. A screen rebuilt after a configuration change reads the update
            // from its saved state.
            string jsonString = savedInstanceState?.GetString("AlarmUpdate") ?? Intent.Extras.GetString("AlarmUpdate");
            _alarmUpdate = JsonConvert.DeserializeObject<AlarmUpdate>(jsonString);
            Intent.RemoveExtra("AlarmUpdate");

            SetupMap();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Writing the JSON back under the same key lets the next OnCreate take the saved-state
            // branch, because the intent extra has already been removed.
            outState.PutString("AlarmUpdate", JsonConvert.SerializeObject(_alarmUpdate));
        }

        private void BtnMessage_Click(object sender, EventArgs e)
        {
            // The smsto: scheme opens a messaging app with the user's number filled in; nothing is
            // sent until the user sends it.
            var uri = global::Android.Net.Uri.Parse("smsto:" + _alarmUpdate?.User.PhoneNumber);
            var smsIntent = new Intent(Intent.ActionSendto, uri);
            StartActivity(smsIntent);
        }

        private void BtnCall_Click(object sender, EventArgs e)
        {
            // ActionDial only opens the dialer with the number entered, so the user still places
            // the call.
            var uri = global::Android.Net.Uri.Parse("tel:" + _alarmUpdate?.User.PhoneNumber);
            var callIntent = new Intent(Intent.ActionDial, uri);
            StartActivity(callIntent);
        }

        private async void ShowInformationsAsync()
        {
            // The stored timestamp is converted to local time so that both sides of the
            // subtraction are local. For a timestamp 5.6 minutes old, minutesAgo is 5.6.
            var timeLine = _alarmUpdate.TimeStamp.ToLocalTime();
            var timeDiffForArrCheck = DateTime.Now - timeLine;
            var minutesAgo = timeDiffForArrCheck.TotalMinutes;
            RunOnUiThread(() =>
            {
                // A gap of up to one minute shows the just-now text, and so does a negative gap
                // from a timestamp ahead of the clock. Otherwise format "#" rounds to a whole
                // number, so 5.6 becomes "6".
                _txtTime.Text = minutesAgo <= 1 ? GetText(Resource.String.just_now) : GetString(Resource.String.alarm_time_since_assestice, minutesAgo.ToString("#"));
                _txtMessage.Text = _alarmUpdate.Message;
                _txtAcceptedBy.Text = GetString(Resource.String.accepted_by_info, _alarmUpdate.UserName);
            });

            await MarkLocation();
        }

        public async Task MarkLocation()
        {
            if (_alarmUpdate.Location?.Latitude != null)
            {
                //Show Alarm Location
                var alarmLoc = new LatLng(_alarmUpdate.Location.Latitude, _alarmUpdate.Location.Longitude);
                var markerOptions = new MarkerOptions();
                markerOptions.SetPosition(alarmLoc);
                markerOptions.SetTitle(GetText(Resource.String.location_of_alarm));

                // Map calls go through RunOnUiThread because this method is reached from the
                // Task.Run in OnMapReady, off the UI thread.
                RunOnUiThread(() =>
                {
                    _googleMap.AddMarker(markerOptions);
                    _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(alarmLoc, 15));
                });

                // This is awaited after the marker is queued, so the alarm location shows while
                // the device position is still being fetched. A null result leaves the ETA text
                // unchanged.
                Position currentLocation = await _locationService.GetCurrentLocation();
                if (currentLocation?.Latitude != null)
                {
                    try
                    {
                        RunOnUiThread(() =>
                        {
                            _txtETA.Text = GetText(Resource.String.eta_not_calculateable_message);
                        });
                    }
                    catch (Exception ex)
                    {
                        global::Android.Util.Log.Error("ActiveAlarmDetailsActivity", ex.Message);
                        RunOnUiThread(() =>
                        {
                            _txtETA.Text = GetText(Resource.String.eta_calculation_failed_message);
                        });
                    }
                }
            }
            else
            {
                RunOnUiThread(() =>
                {
                    _txtETA.Text = GetText(Resource.String.eta_not_calculateable_message);
                });
            }
        }

        private void SetupMap()
        {
            if (_googleMap == null)
            {
                // GetMapAsync calls OnMapReady on this activity once the map in the gmap fragment
                // is ready. The null check prevents a second request when a map is already held.
                FragmentManager.FindFragmentById<MapFragment>(Resource.Id.gmap).GetMapAsync(this);
            }
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            _googleMap = googleMap;
            _googleMap.SetOnMapClickListener(this);
            if (_alarmUpdate != null)
            {
                // ShowInformationsAsync is async void, so Task.Run starts it off the UI thread
                // without awaiting it. If no update was loaded, nothing is shown.
                Task.Run(() =>
                {
                    ShowInformationsAsync();
                });
            }
        }

        public void OnMapClick(LatLng point)
        {
            //Open GoogleMaps
            if (_alarmUpdate.Location?.Latitude != null)
            {
                // Any tap on the map opens driving directions to the alarm location.
                // InvariantCulture keeps the decimal separator a dot, so 47.5 is never written as
                // 47,5 under a comma locale.
                var uri = global::Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture, "http://maps.google.com/maps/?daddr={0},{1}&directionsmode=driving&z=15&t=s", _alarmUpdate.Location.Latitude, _alarmUpdate.Location.Longitude));
                var mapIntent = new Intent(Intent.ActionView, uri);
                StartActivity(mapIntent);
            }
        }
    }
}
