using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Android.App;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using Android.Views;
using Android.Widget;
using GoogleAutoComplete;
using Newtonsoft.Json;
using IxvoNix.Core.Helpers;

namespace IxvoNix.Android
{
    /// <summary>
    /// Base for the app's screens with a toolbar title; subclasses call OnCreate with their own
    /// layout id, and may ask for the up arrow and for the address search in the toolbar.
    /// </summary>
    [Activity(Label = "Base")]
    public class BaseActivity : AppCompatActivity
    {
        protected TextView toolbarTitle;
        private ImageView imgLogo;
        private EditText txtSearch;
        private ListView lvSearch;
        private List<Prediction> _predictions = new List<Prediction>();
        private static readonly HttpClient _httpClient = new HttpClient();

        /// <summary>
        /// Raised with a LocationEventArgs when a place picked in the search has been located.
        /// </summary>
        public event EventHandler LocationSelected;

        protected void OnCreate(Bundle savedInstanceState, int layoutId, bool showBackButton = false, bool searchFlag = false)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(layoutId);

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            toolbarTitle = FindViewById<TextView>(Resource.Id.toolbarTitle);
            imgLogo = FindViewById<ImageView>(Resource.Id.imgLogo);
            // The screen's label until the screen sets its own title.
            toolbarTitle.Text = Title;
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);

            if (showBackButton)
            {
                // The up arrow takes the logo's place, as on the menu screens.
                imgLogo.Visibility = ViewStates.Gone;
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                SupportActionBar.SetDisplayShowHomeEnabled(true);
            }

            if (searchFlag)
            {
                txtSearch = FindViewById<EditText>(Resource.Id.txtSearch);
                lvSearch = FindViewById<ListView>(Resource.Id.lvSearch);
                txtSearch.TextChanged += TxtSearch_TextChanged;
                lvSearch.ItemClick += LvSearch_ItemClick;
            }
        }

        /// <summary>
        /// The app is in front while one of these screens is resumed (MainApplication.IsActivityVisible).
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            MainApplication.ActivityResumed();
        }

        protected override void OnPause()
        {
            base.OnPause();
            MainApplication.ActivityPaused();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Each change of the text asks the place service for predictions and lists their
        /// descriptions; an empty text hides the list.
        /// </summary>
        private async void TxtSearch_TextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            var input = txtSearch.Text;
            _predictions = new List<Prediction>();

            if (input != "")
            {
                try
                {
                    var json = await _httpClient.GetStringAsync(SettingsHelper.PlacesService + "place/autocomplete/json?input=" + Uri.EscapeDataString(input));
                    _predictions = JsonConvert.DeserializeObject<GoogleMapPlaceClass>(json).predictions ?? _predictions;
                }
                catch (Exception ex)
                {
                    global::Android.Util.Log.Error("BaseActivity", ex.Message);
                }
            }

            lvSearch.Adapter = new ArrayAdapter<string>(this, Resource.Layout.AlarmListInformationTextCustomLayout, Resource.Id.ListItemText, _predictions.Select(p => p.description).ToArray());
            lvSearch.Visibility = _predictions.Count > 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// The picked prediction's place_id is geocoded, and its coordinates go out through
        /// LocationSelected.
        /// </summary>
        private async void LvSearch_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var prediction = _predictions[e.Position];
            lvSearch.Visibility = ViewStates.Gone;

            try
            {
                var json = await _httpClient.GetStringAsync(SettingsHelper.PlacesService + "geocode/json?place_id=" + Uri.EscapeDataString(prediction.place_id));
                var result = JsonConvert.DeserializeObject<GeoCodeJSONClass>(json).results.FirstOrDefault();
                if (result != null)
                {
                    LocationSelected?.Invoke(this, new LocationEventArgs(new LatLng(result.geometry.location.lat, result.geometry.location.lng)));
                }
            }
            catch (Exception ex)
            {
                global::Android.Util.Log.Error("BaseActivity", ex.Message);
            }
        }
    }
}
