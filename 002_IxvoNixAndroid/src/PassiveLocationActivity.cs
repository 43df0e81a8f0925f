/*
 * Lets the user pick a location on a map and returns it to the calling screen. OnCreate starts an
 * unawaited fetch of the device position and requests the map. A map tap or a LocationSelected
 * event places the single marker and enables confirm. Both buttons finish with Result.Ok and put
 * doubles under "latitude" and "longitude": confirm sends the chosen point, and the other button
 * sends the device position.
 */
using System;
using Android.App;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Widget;
using IxvoNix.Core.Services;

namespace IxvoNix.Android
{
    [Activity(Label = "Pick Location")]
    public class PassiveLocationActivity : BaseActivity, IOnMapReadyCallback, GoogleMap.IOnMapClickListener
    {
        private GoogleMap _googleMap;
        /// <summary>
        /// Holds the last point chosen by a map tap or LocationSelected. It stays null until then,
        /// which keeps confirm disabled and its click a no-op.
        /// </summary>
        private LatLng _selectedLocation;
        private LocationService _locationService;
        /// <summary>
        /// Only one marker is kept; each new choice removes this one before adding its own.
        /// </summary>
        private Marker _marker;
        /// <summary>
        /// Filled by GetLocationAsync when a fix arrives; it stays null if none is returned.
        /// </summary>
        private LatLng _currentLocation;
        private Button btnCurrentLocation;
        private Button btnConfirmLocation;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState, Resource.Layout.ActivityPassiveLocation, true, true);

            _locationService = new LocationService();
            btnCurrentLocation = FindViewById<Button>(Resource.Id.btnCurrentLocation);
            btnConfirmLocation = FindViewById<Button>(Resource.Id.btnConfirmLocation);
            btnConfirmLocation.Click += BtnConfirmLocation_Click;
            btnCurrentLocation.Click += BtnCurrentLocation_Click;
            btnConfirmLocation.Enabled = false;
            LocationSelected += PassiveLocationActivity_LocationSelected;
            GetLocationAsync();
            SetupMap();
        }

        private void PassiveLocationActivity_LocationSelected(object sender, EventArgs e)
        {
            // Event args of any other type are ignored, leaving the marker and the selection as
            // they were.
            if (e is LocationEventArgs args)
            {
                var markerOptions = new MarkerOptions();
                markerOptions.SetPosition(args.Coordinates);
                markerOptions.SetTitle(GetText(Resource.String.message_location));
                if (_marker != null)
                {
                    _marker.Remove();
                }

                _marker = _googleMap.AddMarker(markerOptions);
                //Zoom on Selected location
                _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(args.Coordinates, 15));
                _selectedLocation = args.Coordinates;
                btnConfirmLocation.Enabled = true;
            }
        }

        private void BtnCurrentLocation_Click(object sender, EventArgs e)
        {
            // Until the device position arrives, the tap does nothing and the screen stays open.
            if (_currentLocation != null)
            {
                Intent result = new Intent();
                result.PutExtra("latitude", _currentLocation.Latitude);
                result.PutExtra("longitude", _currentLocation.Longitude);
                SetResult(Result.Ok, result);
                Finish();
            }
        }

        private void BtnConfirmLocation_Click(object sender, EventArgs e)
        {
            if (_selectedLocation != null)
            {
                Intent result = new Intent();
                result.PutExtra("latitude", _selectedLocation.Latitude);
                result.PutExtra("longitude", _selectedLocation.Longitude);
                SetResult(Result.Ok, result);
                Finish();
            }
        }

        private async void GetLocationAsync()
        {
            // This async void method runs from OnCreate without being awaited, so OnMapReady may
            // run before or after it sets _currentLocation.
            var position = await _locationService.GetCurrentLocation();

            if (position != null)
            {
                _currentLocation = new LatLng(position.Latitude, position.Longitude);
            }
        }

        private void SetupMap()
        {
            if (_googleMap == null)
            {
                FragmentManager.FindFragmentById<MapFragment>(Resource.Id.gmap2).GetMapAsync(this);
            }
        }

        public void OnMapReady(GoogleMap googleMap)
        {
            _googleMap = googleMap;
            // Turns on the map's own my-location layer, which is separate from the picker marker.
            _googleMap.MyLocationEnabled = true;
            _googleMap.SetOnMapClickListener(this);

            // The camera zooms to the device position at level 10 only if the fetch finished
            // before the map was ready; a later fix does not move the camera.
            if (_currentLocation != null)
            {
                _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(_currentLocation, 10));
            }
        }

        public void OnMapClick(LatLng point)
        {
            // A tap overwrites any earlier selection, including one set by LocationSelected.
            _selectedLocation = point;
            btnConfirmLocation.Enabled = true;

            if (_marker != null)
            {
                _marker.Remove();
            }

            var markerOptions = new MarkerOptions();
            markerOptions.SetPosition(_selectedLocation);
            markerOptions.SetTitle(GetText(Resource.String.message_location));
            _marker = _googleMap.AddMarker(markerOptions);
            //Zoom on Selected location
            _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(_selectedLocation, 15));
        }
    }
}
