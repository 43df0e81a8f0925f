/*
 * Edits a user's integration settings: which click type from the trigger spinner fires, a device
 * name, and whether beacon scanning is on. OnCreate first fills the views from the SettingsHelper
 * cache. GetSettingsAsync then fetches the stored settings for UserInfo.Id and, when found,
 * overwrites both the cache and the views. The save handler writes the view values back into the
 * cache, then updates the fetched record or creates a new one, and closes the activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Autofac;
using IxvoNix.Android.Adapters;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using IxvoNix.Core.Models.Enums;

namespace IxvoNix.Android
{
    [Activity(Label = "Integration")]
    public class IntegrationActivity : MenuBaseActivity
    {
        private Spinner _spTriggerType;
        private EditText _etDeviceName;
        private Button _btnIntegrationSave;
        private Button _btnIntegrationCancel;
        private Switch _beaconsEnabled;

        private ISettingsService _settingsService;

        private List<FlicType> _eventList;

        /// <summary>
        /// Holds the click type to save. It starts from the cached value and changes only through
        /// the spinner's ItemSelected handler, so the save handler reads this field rather than the
        /// spinner.
        /// </summary>
        private FlicEventType flicEvent = (FlicEventType)SettingsHelper.FlicEvent;

        /// <summary>
        /// Non-null once a stored record has been fetched or created; the save handler uses this to
        /// choose between updating and creating.
        /// </summary>
        private Settings _loadedSettings;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState, Resource.Layout.settings_activity);

            _settingsService = MainApplication.Container.Resolve<ISettingsService>();

            this._spTriggerType = (Spinner)this.FindViewById(Resource.Id.spTriggerType);
            this._etDeviceName = (EditText)this.FindViewById(Resource.Id.etDeviceName);
            this._btnIntegrationSave = (Button)this.FindViewById(Resource.Id.btnIntegrationSave);
            this._btnIntegrationCancel = (Button)this.FindViewById(Resource.Id.btnIntegrationCancel);
            this._beaconsEnabled = (Switch)this.FindViewById(Resource.Id.beaconsEnabled);

            // Fixed list of the three click types. Spinner positions index into it, so its order
            // is both the order shown and the order that ItemSelected positions map back to.
            this._eventList = new List<FlicType>
            {
                new FlicType{Type= FlicEventType.SingleClick, Name =  FlicEventType.SingleClick.ToString() },
                new FlicType{ Type= FlicEventType.DoubleClick, Name =  FlicEventType.DoubleClick.ToString() },
                new FlicType{Type= FlicEventType.Hold, Name =  FlicEventType.Hold.ToString() },
            };

            var adapter = new TriggerTypeAdapter(this, this._eventList);

            // Attached before the adapter and the initial SetSelection, so that a selection made
            // by code also updates flicEvent.
            _spTriggerType.ItemSelected += (s, e) =>
            {
                var selFlicType = _eventList.ElementAt(e.Position);

                flicEvent = selFlicType.Type;
            };

            _spTriggerType.Adapter = adapter;

            // Selects the entry whose enum value equals the cached int; if none matches,
            // FirstOrDefault gives null and IndexOf returns -1.
            this._spTriggerType.SetSelection(this._eventList.IndexOf(this._eventList.FirstOrDefault(w => (int)w.Type == SettingsHelper.FlicEvent)));

            this._etDeviceName.Text = SettingsHelper.DeviceName;

            this._beaconsEnabled.Checked = SettingsHelper.BeaconsEnabled;

            this._btnIntegrationCancel.Click += BtnIntegrationCancel_Click;

            this._btnIntegrationSave.Click += BtnIntegrationSave_ClickAsync;

            // Not awaited: the views show cached values at once, and the server values replace
            // them when the call returns.
            GetSettingsAsync();
        }

        /// <summary>
        /// Runs as async void, so OnCreate does not observe its exceptions. A null result leaves
        /// _loadedSettings null, which makes the next save create a record.
        /// </summary>
        private async void GetSettingsAsync()
        {
            var settings = await _settingsService.GetSettingsAsync(UserInfo.Id);

            if (settings != null)
            {
                _loadedSettings = settings;

                SettingsHelper.FlicEvent = settings.FlicEventType;
                SettingsHelper.DeviceName = settings.DeviceName;
                SettingsHelper.BeaconsEnabled = settings.BeaconsEnabled;

                _etDeviceName.Text = settings.DeviceName;

                _spTriggerType.SetSelection(_eventList.IndexOf(_eventList.FirstOrDefault(w => (int)w.Type == settings.FlicEventType)));

                this._beaconsEnabled.Checked = settings.BeaconsEnabled;
            }
        }

        private async void BtnIntegrationSave_ClickAsync(object sender, EventArgs e)
        {
            // Disabled and dimmed to half opacity while the service call runs, so a second tap
            // cannot start a second save.
            _btnIntegrationSave.Enabled = false;
            _btnIntegrationSave.Alpha = 0.5f;

            SettingsHelper.FlicEvent = (int)flicEvent;
            SettingsHelper.DeviceName = this._etDeviceName.Text;
            // MainApplication.ScanningChanged is called only when the toggle differs from the
            // cached value; for example, cached true with the switch on makes no call.
            if (SettingsHelper.BeaconsEnabled != _beaconsEnabled.Checked)
            {
                SettingsHelper.BeaconsEnabled = _beaconsEnabled.Checked;
                MainApplication.ScanningChanged(this, SettingsHelper.BeaconsEnabled);
            }
            

            // Update path: mutates the fetched record in place with the cache values just written.
            if (_loadedSettings != null)//UPDATE
            {
                _loadedSettings.FlicEventType = SettingsHelper.FlicEvent;
                _loadedSettings.DeviceName = SettingsHelper.DeviceName;
                _loadedSettings.BeaconsEnabled = SettingsHelper.BeaconsEnabled;
                var settings = await _settingsService.SaveSettingsAsync(_loadedSettings);

                if (settings == null)
                {
                    Toast.MakeText(this, this.GetText(Resource.String.msgErrorGeneric), ToastLength.Long).Show();
                }
            }
            else //ADD
            {
                _loadedSettings = new Settings
                {
                    FlicEventType = SettingsHelper.FlicEvent,
                    DeviceName = SettingsHelper.DeviceName,
                    UserId = UserInfo.Id,
                    BeaconsEnabled = SettingsHelper.BeaconsEnabled
                };

                // A null result means the create failed; _loadedSettings keeps the new unsaved
                // object either way.
                var settings = await _settingsService.CreateSettingsAsync(_loadedSettings);

                if (settings == null)
                {
                    Toast.MakeText(this, this.GetText(Resource.String.msgErrorGeneric), ToastLength.Long).Show();
                }
            }
            // The button is re-enabled and the activity closed whatever the outcome. On failure
            // only the toast reports it, and the cache keeps the new values.
            _btnIntegrationSave.Enabled = true;
            _btnIntegrationSave.Alpha = 1f;
            Finish();
        }

        private void BtnIntegrationCancel_Click(object sender, EventArgs e)
        {
            this.Finish();
        }
    }
}
