/*
 * Shows a single location full screen. OnCreate reads a serialized Position from the "Location"
 * intent extra and then requests the map; OnMapReady drops a marker there and zooms to it.
 */
using Android.App;
using Android.Content.PM;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;

namespace IxvoNix.Android
{
    [Activity(Label = "Map")]
    public class FullMapActivity : BaseActivity, IOnMapReadyCallback
    {
        private GoogleMap _googleMap;
        public Position Location;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState, Resource.Layout.ActivityFullMap, true, false);

            string jsonString = Intent.Extras.GetString("Location");
            // This is deserialized before SetupMap runs, so Location is set by the time OnMapReady
            // reads it.
            Location = JsonConvert.DeserializeObject<Position>(jsonString);

            SetupMap();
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
            var alarmLoc = new LatLng(Location.Latitude, Location.Longitude);
            var markerOptions = new MarkerOptions();
            markerOptions.SetPosition(alarmLoc);
            markerOptions.SetTitle(GetText(Resource.String.location_of_alarm));

            _googleMap.AddMarker(markerOptions);
            // Zoom level 15 matches the alarm map on the details screen and shows the streets
            // around the marker.
            _googleMap.AnimateCamera(CameraUpdateFactory.NewLatLngZoom(alarmLoc, 15));
        }
    }
}
