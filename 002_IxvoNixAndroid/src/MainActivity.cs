/*
 * Runs the main screen: three tabbed fragments (active alarms, passive alarms, inbox),
 * push-notification registration, Flic button setup and start-up checks. OnCreate first checks
 * Play Services and then resolves services from the container. It reads the launch intent (push
 * payload, work-schedule flags, a passive alarm id, a send-alarm flag) into fields, builds the
 * pager and, when online, syncs group tags into the local database before registering the device
 * with the notification hub. OnResume later turns the saved _passiveAlarmId, _hasWorkSchedule,
 * _title, _message and _type into dialogs, and each dialog path clears its own flag. Hub
 * registration always rebuilds _hub and combines the locally stored tags with the user-name tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using AltBeaconOrg.BoundBeacon;
using Android.Util;
using Android.Widget;
using Java.Util;
using Newtonsoft.Json;
using Plugin.Geolocator.Abstractions;
using IxvoNix.Android.Fragments;
using IxvoNix.Core;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Models.Enums;
using IO.Flic.Lib;
using Android.Gms.Common;
using Autofac;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using IxvoNix.Core.LocalDatabase;
using WindowsAzure.Messaging;
using static Android.Support.V4.View.ViewPager;

namespace IxvoNix.Android
{
    /// <summary>
    /// Registered under an explicit name with an intent filter for the OPEN_MAIN_ACTIVITY action
    /// and the default category, so an implicit intent with that action can open this screen.
    /// </summary>
    [Activity(Name = "ixvonix.main.activity")]
    [IntentFilter(new[] { "OPEN_MAIN_ACTIVITY" }, Categories = new[] { "android.intent.category.DEFAULT" })]
    public class MainActivity : BaseActivity, IOnPageChangeListener, IBeaconConsumer
    {
        //class level fields
        public static MainActivity instance;
        // Holds the fragments in the order active, passive, inbox, which matches positions 0, 1
        // and 2 in OnPageSelected.
        PageAdapter pageAdapter;
        ActiveAlarmFragment _activeAlarmFragment;
        PassiveAlarmFragment _passiveAlarmFragment;
        InboxFragment _inboxFragment;

        //services resolved from the container
        private ILocationService _locationService;
        // These services stay null until OnCreate resolves them, and OnCreate returns before that
        // point when the Play Services check fails.
        private IAlarmService _alarmService;
        private IAlarmGroupService _alarmGroupService;
        private IPassiveAlarmService _passiveAlarmService;
        private IUserService _userService;

        //public variables
        public List<(string Permission, string Title, string Message)> Permissions
        {
            // Builds a new list on every access because the titles and messages come from GetText.
            // Both location entries share one title and message, and so do both bluetooth entries,
            // so a user missing both gets two identical dialogs from CheckPermissions.
            get
            {
                var permissionslist = new List<(string Permission, string Title, string Message)>();
                permissionslist.Add((global::Android.Manifest.Permission.AccessCoarseLocation, GetText(Resource.String.location_permission_request), GetText(Resource.String.message_location)));
                permissionslist.Add((global::Android.Manifest.Permission.AccessFineLocation, GetText(Resource.String.location_permission_request), GetText(Resource.String.message_location)));
                permissionslist.Add((global::Android.Manifest.Permission.Bluetooth, GetText(Resource.String.bluetooth_permission_request), GetText(Resource.String.bluetooth_message)));
                permissionslist.Add((global::Android.Manifest.Permission.BluetoothAdmin, GetText(Resource.String.bluetooth_permission_request), GetText(Resource.String.bluetooth_message)));
                permissionslist.Add((global::Android.Manifest.Permission.AccessNetworkState, GetText(Resource.String.network_permission_request), GetText(Resource.String.network_message)));
                permissionslist.Add((global::Android.Manifest.Permission.Internet, GetText(Resource.String.internet_permission_request), GetText(Resource.String.internet_message)));
                permissionslist.Add((global::Android.Manifest.Permission.Vibrate, GetText(Resource.String.vibrate_permission_request), GetText(Resource.String.vibrate_message)));
                return permissionslist;
            }
        }
        // Last position from GetCurrentLocation; when it is null, TriggerAlarmAsync sends the
        // alarm with no location.
        public Position Location;
        // _message, _type and _title are filled by ParseExtras or from the work-schedule extras in
        // OnCreate, and are read by OnResume when _hasWorkSchedule is set.
        string _message = string.Empty;
        string _type = string.Empty;
        string _title = string.Empty;
        // Zero means no pending passive alarm; any other value makes OnResume run
        // ProcessPassiveAlarmNotificationAsync.
        int _passiveAlarmId = 0;

        // Set by a TriggerData push or the HasWorkSchedule extra; StartStopDialogNotify clears it,
        // so later resumes don't show the dialog again.
        bool _hasWorkSchedule = false;
        // When false, SendRegistrationToServerAsync still removes every registration for the token
        // but registers none.
        public bool ApplicationShouldStart = true;
        public const string TAG = "IxvoNix-Main";
        // Replaced wholesale by LoadTags; SendRegistrationToServerAsync appends the user-name tag
        // to this list before registering.
        private List<string> _tags = new List<string>();

        // The proxy raises OnUpdateHubSettings, which makes the device re-register with the hub.
        private ConfigHubProxy _hubProxy;
        // Null until the first SendRegistrationToServerAsync call, which creates a new hub object
        // each time it runs.
        NotificationHub _hub;

        // Subscribes only after InitAsync completes, so the handler sees updates raised after
        // initialisation.
        private async Task InitHubProxyAsync()
        {
            _hubProxy = new ConfigHubProxy();
            await _hubProxy.InitAsync();
            _hubProxy.OnUpdateHubSettings += _hubProxy_OnUpdateHubSettings;
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Base overload that inflates the main layout and sets up toolbarTitle, which is used
            // on the next line.
            OnCreate(savedInstanceState, Resource.Layout.activity_main, false, false);

            toolbarTitle.Text = Title = GetText(Resource.String.active_alarm);

            // Stops setup here when Play Services is missing; for errors the user can't resolve,
            // IsPlayServicesAvailable has already called Finish.
            if (!IsPlayServicesAvailable())
            {
                return;
            }

            _alarmGroupService = MainApplication.Container.Resolve<IAlarmGroupService>();
            _passiveAlarmService = MainApplication.Container.Resolve<IPassiveAlarmService>();
            _userService = MainApplication.Container.Resolve<IUserService>();
            _locationService = MainApplication.Container.Resolve<ILocationService>();
            _alarmService = MainApplication.Container.Resolve<IAlarmService>();

            // A recognised push payload takes precedence: the HasWorkSchedule extras are read only
            // when ParseExtras returns false.
            var hadPushNotificationData = ParseExtras(Intent.Extras);
            if (!hadPushNotificationData)
            {
                //Push notification work schedule run
                _hasWorkSchedule = Intent.GetBooleanExtra("HasWorkSchedule", false);
                if (_hasWorkSchedule)
                {
                    _message = Intent.GetStringExtra("Message");
                    _title = Intent.GetStringExtra("Title");
                    _type = Intent.GetStringExtra("Type");

                    // Removed so that later reads of this activity's intent don't see the
                    // work-schedule run again.
                    Intent.RemoveExtra("HasWorkSchedule");
                }
            }
           
            // Read whether or not push data was present; removing it means later reads of the
            // intent return the default 0.
            _passiveAlarmId = Intent.GetIntExtra("AlarmId", 0);
            Intent.RemoveExtra("AlarmId");

            var sendAlarmOnCreate = Intent.GetBooleanExtra("sendAlarm", false);
            Intent.RemoveExtra("sendAlarm");

            // Must be set before any dialog is shown, because the passive-alarm and work-schedule
            // dialogs build their AlertDialog on this static instance.
            instance = this;
            ViewPager viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            viewPager.AddOnPageChangeListener(this);
            SetupViewPager(viewPager);

            // Both steps are online only. The tag sync isn't awaited and registers the device when
            // it finishes, and the hub proxy initialises on the thread pool so OnCreate doesn't
            // wait for it.
            if (NetworkHelper.HasInternet())
            {

                GetTagsForUserAsync();

                Task.Run(async () =>
                {
                    _hubProxy = new ConfigHubProxy();
                    await _hubProxy.InitAsync();
                    _hubProxy.OnUpdateHubSettings += _hubProxy_OnUpdateHubSettings;
                });
            }

            ConfigureFlicButton();

            // The static WasTriggered flag lets only one alarm start at a time; TriggerAlarmAsync
            // sets it back to false when the server returns no alarm. For example, a second create
            // with sendAlarm true while the first alarm is still pending skips this block.
            if (sendAlarmOnCreate && !UpdateUIEventHelper.WasTriggered)
            {
                UpdateUIEventHelper.WasTriggered = true;
                TriggerAlarmAsync();
                sendAlarmOnCreate = false;
            }

            // Runs last. CheckUserAccess may finish this activity and open the login screen once
            // its server check completes.
            CheckPermissions();
            CreateNotificationChannel();
            CheckUserAccess();
        }

        /// <summary>
        /// parse the json data from the push notification intent extras, and ready it for the corresponding data model updates, if any
        /// </summary>
        /// <param name="extras">push notification intent extras</param>
        /// <returns>bool indicating the existence of extras data to parse</returns>
        private bool ParseExtras(Bundle extras)
        {
            //check push notification data from intent ang spit it into a models
            if (extras != null)
            {
                // Malformed JSON or a null payload raises an exception here; it is logged, and the
                // method returns false.
                try
                {
                    // The "data" extra is turned into text with ToString, so it works whether the
                    // bundle stores a string or another object.
                    var jsonStringData = extras.Get("data");
                    if (jsonStringData != null)
                    {
                        // The first pass only reads DataType, so the code can choose which model
                        // to deserialize the same JSON into.
                        var pushNotificationData = JsonConvert.DeserializeObject<PushNotificationData>(jsonStringData.ToString());

                        // Any Data value other than "start" or "stop" leaves _message unchanged
                        // but still stores the type and marks a work-schedule dialog as pending.
                        if (pushNotificationData.DataType == "TriggerData")
                        {
                            var triggerData = JsonConvert.DeserializeObject<TriggerData>(jsonStringData.ToString());
                            switch (triggerData.Data)
                            {
                                case "start":
                                    _message = GetText(Resource.String.DID_START_FOOLOW);
                                    break;
                                case "stop":
                                    _message = GetText(Resource.String.DID_STOP_FOOLOW);
                                    break;
                            }
                            _type = triggerData.Data;
                            _title = GetText(Resource.String.work_follow_off);
                            _hasWorkSchedule = true;
                            
                            Intent.RemoveExtra("data");
                            return true;
                        }
                        // An AlarmData payload also counts as push data: the work-schedule extras
                        // are skipped and "data" is removed.
                        if(pushNotificationData.DataType == "AlarmData")
                        {
                            var alarmData = JsonConvert.DeserializeObject<AlarmData>(jsonStringData.ToString());

                            Intent.RemoveExtra("data");
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error(TAG, e.Message);
                }
            }
            // Reached when there are no extras, no "data" extra, an unknown DataType, or a parse
            // error.
            return false;
        }
        #region Notification
        // Notifications posted on Android 8.0 and later must use a channel id that has been
        // created, which is why CreateNotificationChannel registers this id.
        internal static readonly string CHANNEL_ID = "ixvonix_notification_channel";
        internal static readonly int ALARM_NOTIFICATION_ID = 100;
        internal static readonly int TRIGGER_NOTIFICATION_ID = 110;

        private void CreateNotificationChannel()
        {
            // Channels exist only from API 26, so older devices skip this step.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            // Created on every OnCreate; calling CreateNotificationChannel again with the same id
            // does not add a second channel.
            var channel = new NotificationChannel(CHANNEL_ID,
                "IxvoNix FCM Notifications",
                NotificationImportance.High)
            {
                Description = "Firebase Cloud Messages appear in this channel."
            };

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
        #endregion

        /// <summary>
        /// perform a permission check on the configured permissions for this app and supply custom dialogs and messages to the user
        /// </summary>
        private void CheckPermissions()
        {
            // Each denied permission gets its own dialog, so several dialogs can stack up on the
            // first launch.
            foreach (var permission in Permissions)
            {
                if (CheckSelfPermission(permission.Permission) == global::Android.Content.PM.Permission.Denied)
                {
                    //show custom alert dialog
                    ShowPermissionDialog(GetString(Resource.String.permission_needed_format, permission.Title), GetString(Resource.String.permission_needed_format, permission.Message), new string[] { permission.Permission });
                }
            }
        }

        /// <summary>
        /// setup the flic button client to make possible the discovery of flic buttons in our app
        /// </summary>
        private void ConfigureFlicButton()
        {
            try
            {
                // Credentials must be set before FlicManager.GetInstance is called below.
                FlicManager.SetAppCredentials(SettingsHelper.FlicAppId, SettingsHelper.FlicAppSecret, SettingsHelper.FlicAppName);
                var checkCallbac = new Flic.CheckCallback(this);
                checkCallbac.TriggerAfterOnInit += (s, e) =>
                {
                    // The grab flow starts only when the check callback reports that no button was
                    // initialised.
                    if (!checkCallbac.WasInitialized)
                    {
                        SetupFlicButton();
                    }
                };
                // If the companion app is missing, the exception is caught and ignored, so
                // OnCreate continues without button support.
                FlicManager.GetInstance(this, checkCallbac);
            }
            catch (FlicAppNotInstalledException) { }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Only results carrying request code 52875 are passed to the Flic grab-completion
            // callback; all other results are ignored here.
            if (requestCode == 52875)
            {
                FlicManager.GetInstance(this, new Flic.CompleteGrabCallback(this, requestCode, (int)resultCode, data));
            }
        }

        // Unregisters through the current _hub before SendRegistrationToServerAsync builds a new
        // hub from the updated settings and registers again.
        private void _hubProxy_OnUpdateHubSettings(object sender, EventArgs e)
        {
            UnregisterFromNotifications(SettingsHelper.FcmToken);
            SendRegistrationToServerAsync(SettingsHelper.FcmToken);
        }

        // Also runs right after OnCreate, so any pending passive-alarm or work-schedule state from
        // the launch intent is shown on the first display.
        protected override void OnResume()
        {
            base.OnResume();

            //check for pending alarm from any overlapping alarm triggers
            if (_passiveAlarmId != 0)
            {
                // Message and Title are read from the intent at resume time and are never removed
                // from it.
                var message = Intent.GetStringExtra("Message");
                var title = Intent.GetStringExtra("Title");
                ProcessPassiveAlarmNotificationAsync(_passiveAlarmId, message, title);
            }

            //check for pending push notification work schedule run
            if (_hasWorkSchedule)
            {
                StartStopDialogNotify(_title, _message, _type);
            }
        }

        /// <summary>
        /// The options menu opens the profile, tone, integration, work week and about screens.
        /// </summary>
        public override bool OnCreateOptionsMenu(global::Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_main, menu);
            return true;
        }

        // Each listed menu item opens its screen and reports the item as handled; other items go
        // to the base implementation.
        public override bool OnOptionsItemSelected(global::Android.Views.IMenuItem item)
        {
            Type screen;
            switch (item.ItemId)
            {
                case Resource.Id.menuProfile:
                    screen = typeof(ProfileActivity);
                    break;
                case Resource.Id.menuTone:
                    screen = typeof(ToneActivity);
                    break;
                case Resource.Id.menuIntegration:
                    screen = typeof(IntegrationActivity);
                    break;
                case Resource.Id.menuWorkWeek:
                    screen = typeof(WorkingActivity);
                    break;
                case Resource.Id.menuAbout:
                    screen = typeof(AboutActivity);
                    break;
                default:
                    return base.OnOptionsItemSelected(item);
            }
            StartActivity(new Intent(this, screen));
            return true;
        }

        #region button setup methods
        /// <summary>
        /// setup the flic button listener(s) for this app
        /// </summary>
        private void SetupFlicButton()
        {
            // Failures are logged but not rethrown, so a failed Flic setup doesn't interrupt the
            // check callback.
            try
            {
                var initCallback = new Flic.InitGrabCallback(this);
                FlicManager.GetInstance(this, initCallback);
            }
            catch (Exception ex)
            {
                Log.Error("ActiveAlarmDetailsActivity", ex.Message);
            }
        }
        #endregion

        #region ViewPager Methods
        private void SetupViewPager(ViewPager viewPager)
        {
            // With three pages, a limit of 3 keeps every fragment alive, so switching tabs doesn't
            // recreate any of them.
            viewPager.OffscreenPageLimit = 3;
            _activeAlarmFragment = new ActiveAlarmFragment();
            _passiveAlarmFragment = new PassiveAlarmFragment();
            _inboxFragment = new InboxFragment();

            // Fragments are added in the order the tabs appear, which sets their positions 0 to 2.
            pageAdapter = new PageAdapter(SupportFragmentManager);
            pageAdapter.AddFragment(_activeAlarmFragment, GetText(Resource.String.alarm));
            pageAdapter.AddFragment(_passiveAlarmFragment, GetText(Resource.String.passive_alarm));
            pageAdapter.AddFragment(_inboxFragment, GetText(Resource.String.inbox));

            viewPager.Adapter = pageAdapter;
        }
        #endregion

        private void UnregisterFromAlarmTags()
        {
            #region unregister from push notifications
            try
            {
                _hub.UnregisterAll(SettingsHelper.FcmToken);
            }
            catch (Exception e)
            {
                Log.Error(TAG, e.Message);
            }

            try
            {
                // The part before the first '@' is used; a name without '@' is used whole.
                var user = UserInfo.UserName.Split('@')[0];
                var settingsTags = new[] { user };
                var hubRegistration = _hub.Register(SettingsHelper.FcmToken, settingsTags.ToArray());
            }
            catch (Exception e)
            {
                Log.Error(TAG, e.Message);
            }
            #endregion
        }

        // Exceptions, including a call before any hub exists, are logged and not rethrown.
        private void UnregisterFromNotifications(string token)
        {
            #region unregister from push notifications while _registering to begin anew
            try
            {
                _hub.UnregisterAll(token);
            }
            catch (Exception e)
            {
                Log.Error(TAG, e.Message);
            }
            #endregion
        }
        // Always builds a new hub from the current settings. An authenticated user is reloaded
        // with tags, unregistered, then re-registered; an unauthenticated device is only
        // unregistered. This method is async void, so callers can't await its completion.
        private async void SendRegistrationToServerAsync(string token)
        {
            //register the device at Azure service
            _hub = new NotificationHub(SettingsHelper.HubName, SettingsHelper.HubConnection, this);

            #region (Re)Register with push notification server
            if (SettingsHelper.IsAuthenticated)
            {
                // LoadTags replaces _tags before the user name is appended, so repeated calls
                // don't pile up duplicate name tags.
                await LoadTags();
                try
                {
                    // Clearing old registrations first makes sure tags removed since the last call
                    // stop being delivered.
                    _hub.UnregisterAll(token);
                }
                catch (Exception e)
                {
                    Log.Error(TAG, e.Message);
                }
                try
                {
                    if (ApplicationShouldStart)
                    {
                        string[] settingsTags;
                        if (_tags.Any())
                        {
                            _tags.Add(UserInfo.UserName.Split('@')[0]); //harcode the user name on the tags

                            settingsTags = _tags.ToArray();
                        }
                        else
                        {
                            settingsTags = new[] { UserInfo.UserName.Split('@')[0] };
                        }
                        var hubRegistration = _hub.Register(token, settingsTags.ToArray());
                    }
                }
                catch (Exception e)
                {
                    Log.Error(TAG, e.Message);
                }
            }
            else
            {
                try
                {
                    _hub.UnregisterAll(token);
                }
                catch (Exception e)
                {
                    Log.Error(TAG, e.Message);
                }
            }
            #endregion
        }

        // Replaces the list instead of merging, so the hub sees exactly what the local database
        // holds.
        public async Task LoadTags()
        {
            _tags = await LocalDatabase.GetTags();
        }

        #region Play Services Methods
        /// <summary>
        /// check if play services is in order
        /// </summary>
        /// <returns></returns>
        public bool IsPlayServicesAvailable()
        {
            // Returns false in both failure cases. A resolvable error only shows its message,
            // while an unresolvable one also closes the activity.
            var resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    string error = GoogleApiAvailability.Instance.GetErrorString(resultCode);

                    Toast.MakeText(this, error, ToastLength.Long).Show();
                }
                else
                {
                    Toast.MakeText(this, GetText(Resource.String.play_services_unavailable), ToastLength.Long).Show();
                    Finish();
                }
                return false;
            }
            return true;
        }
        #endregion

        #region IOnPageChangeListener implementation
        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        { }

        public void OnPageScrollStateChanged(int state)
        { }

        // The fragment for the selected page is notified whether or not the device is online. When
        // offline, the toolbar shows the offline title instead of the page name.
        public void OnPageSelected(int position)
        {
            if (!NetworkHelper.HasInternet())
            {
                switch (position)
                {
                    case 0:
                        _activeAlarmFragment.NotifySelectedAsync();
                        break;
                    case 1:
                        _passiveAlarmFragment.NotifySelected();
                        break;
                    case 2:
                        _inboxFragment.NotifySelectedAsync();
                        break;
                }

                toolbarTitle.Text = Title = GetText(Resource.String.offline_mode);
                return;
            }

            // For example, selecting position 1 online refreshes the passive alarm fragment and
            // titles the screen with the passive alarm string.
            switch (position)
            {
                case 0:
                    _activeAlarmFragment.NotifySelectedAsync();
                    toolbarTitle.Text = Title = GetText(Resource.String.active_alarm);
                    break;
                case 1:
                    _passiveAlarmFragment.NotifySelected();
                    toolbarTitle.Text = Title = GetText(Resource.String.passive_alarm);
                    break;
                case 2:
                    _inboxFragment.NotifySelectedAsync();
                    toolbarTitle.Text = Title = GetText(Resource.String.inbox);
                    break;
            }
        }
        #endregion

        // Makes the local tag table match the server's alarm groups, then re-registers with the
        // hub. For example, server tags [A,B] and local tags [B,C] add A and remove C, leaving
        // [A,B]. A null server result leaves the local tags and the registration unchanged.
        private async void GetTagsForUserAsync()
        {
            var result = await _alarmGroupService.GetAlarmGroupForUserAsync(UserInfo.Id);
            if (result != null)
            {
                var tags = result.Select(a => a.Tag).ToList();

                //keep it in sync with the local database
                var localDb = await LocalDatabase.GetTags();
                var missingTags = tags.Except(localDb);
                foreach (var newTag in missingTags)
                {
                    await LocalDatabase.AddTag(newTag);
                }

                var missingTagsOnServer = localDb.Except(tags);
                foreach (var tagToRemove in missingTagsOnServer)
                {
                    await LocalDatabase.RemoveTag(tagToRemove);
                }

                // Task.Run gets an async void method, so this await ends when the registration
                // reaches its first await, not when it finishes.
                await Task.Run(() =>
                {
                    SendRegistrationToServerAsync(SettingsHelper.FcmToken);
                });
            }
        }


        /// <summary>
        /// process a push notification for triggering / canceling a passive alarm
        /// </summary>
        /// <param name="passiveAlarmId"></param>
        /// <param name="message"></param>
        /// <param name="title"></param>
        private async void ProcessPassiveAlarmNotificationAsync(int passiveAlarmId, string message, string title)
        {
            var triggeredPassiveAlarm = await _passiveAlarmService.GetActivePassiveAlarmAsync(UserInfo.Id);

            if (triggeredPassiveAlarm == null)
            {
                return;
            }

            var passiveAlarm = await LocalDatabase.GetCurrentPassiveAlarmAsync();

            if (passiveAlarm == null)
            {
                return;
            }

            if (passiveAlarm.Id != passiveAlarmId)
            {
                return;
            }

            // A non-null AlarmId means the passive alarm already turned into an alarm or was
            // cancelled, so no prompt is needed.
            if (triggeredPassiveAlarm.AlarmId != null)
            {
                //the alarm has been accepted - or is a cancel
                return;
            }

            RunOnUiThread(() =>
            {
                var builder = new AlertDialog.Builder(instance);
                AlertDialog alert = builder.Create();
                alert.SetTitle(title);
                alert.SetButton2(GetText(Resource.String.no), (a, b) =>
                {
                    alert.Dismiss();
                    //do nothing the alarm is just being accepted
                });
                // "Yes" disables the passive alarm on the server and removes the local copy only
                // if the update returns a result.
                alert.SetButton(GetText(Resource.String.yes), async (a, b) =>
                {
                    //cancel alarm - just stop showing the dialog and remove the passive alarm
                    passiveAlarm.Enabled = false;
                    var result = await _passiveAlarmService.UpdateAlarmAsync(passiveAlarm);
                    if (result != null)
                    {
                        await LocalDatabase.RemoveCurrentPassiveAlarmAsync();
                    }
                });
                alert.SetMessage(message);
                alert.Show();
            });

            // Cleared once the dialog is dispatched, so a later resume does not show it again.
            _passiveAlarmId = 0;
        }

        #region Dialogs

        /// <summary>
        /// perform a ui thread dispatch and show a permission denied dialog using the supplied title and message and permission(s) on continue
        /// </summary>
        /// <param name="title">title of the dialog</param>
        /// <param name="message">message of the dialog</param>
        /// <param name="permissions">permission(s) to acquire upon dialog completion</param>
        private void ShowPermissionDialog(string title, string message, string[] permissions)
        {
            // Built on the UI thread because CheckPermissions may run off it. "Yes" requests the
            // permission with request code 0; "No" only shows a denial toast.
            RunOnUiThread(() =>
            {
                //setup the alert builder
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle(title);
                builder.SetMessage(message);
                builder.SetNegativeButton(GetText(Resource.String.no), (senderAlert, args) =>
                {
                    Toast.MakeText(this, GetText(Resource.String.permission_denied), ToastLength.Long).Show();
                });
                builder.SetPositiveButton(GetText(Resource.String.yes), (senderAlert, args) =>
                {
                    RequestPermissions(permissions, 0);
                });

                Dialog dialog = builder.Create();
                dialog.Show();
            });
        }

        /// <summary>
        /// perform a ui thread dispatch and show a notify dialog for push notifications work schedule
        /// </summary>
        /// <param name="title">title of the dialog</param>
        /// <param name="message">message of the dialog</param>
        /// <param name="type">type to indicate whether it's start or stop, to send comfirmation on</param>
        private void StartStopDialogNotify(string title, string message, string type)
        {
            // "start" re-registers with the group tags and "stop" keeps only the user-name tag,
            // both only after the user confirms. A type that is neither gets a dialog with just
            // the title and message.
            RunOnUiThread(() =>
            {
                //setup the alert builder
                var builder = new AlertDialog.Builder(instance);
                AlertDialog alert = builder.Create();
                alert.SetTitle(title);

                //start or stop workflow - send notification comfirm method
                //update settings with current status
                if (type == "start")
                {
                    alert.SetButton(GetText(Resource.String.ok_text), (a, b) =>
                    {
                        Task.Run(() =>
                        {
                            SendRegistrationToServerAsync(SettingsHelper.FcmToken);
                        });
                    });
                    alert.SetButton2(GetText(Resource.String.no), (a, b) =>
                    {
                        alert.Dismiss();
                    });
                }
                if (type == "stop")
                {
                    alert.SetButton(GetText(Resource.String.ok_text), (a, b) =>
                    {
                        Task.Run(() =>
                        {
                            UnregisterFromAlarmTags();
                        });
                    });
                    alert.SetButton2(GetText(Resource.String.no), (a, b) =>
                    {
                        alert.Dismiss();
                    });
                }
                alert.SetMessage(message);
                alert.Show();
            });
            // Cleared before the queued dialog actually appears, so a resume during that gap won't
            // queue a second one.
            _hasWorkSchedule = false;
        }
        #endregion

        #region AlarmService Methods
        // Stores the result in the public Location field, which TriggerAlarmAsync then reads.
        private async Task GetCurrentLocation()
        {
            Location = await _locationService.GetCurrentLocation();
        }

        /// <summary>
        /// try to Create a new Alarm from the supplied data
        /// </summary>
        private async void TriggerAlarmAsync()
        {
            try
            {
                await GetCurrentLocation();
                var address = await _locationService.GetAddressForPositionAsync(Location);

                var alarmGroup = await _alarmGroupService.GetAlarmGroupForUserAsync(UserInfo.Id);

                var alarm = new Core.Models.Alarm()
                {
                    AlarmType = Core.Models.Enums.AlarmType.Active,
                    Message = GetText(Resource.String.fall_down),
                    UserId = UserInfo.Id,
                    Location = Location == null ? null : new Core.Models.Location
                    {
                        Latitude = Location.Latitude,
                        Longitude = Location.Longitude,
                        Address = address,
                        Name = $"{UserInfo.UserName}'s address",
                    },
                    TimeStamp = DateTime.Now,
                    DeviceId = SettingsHelper.DeviceId
                };

                var alarmResult = await _alarmService.CreateAlarmAsync(alarm);

                if (alarmResult != null)
                {
                    await LocalDatabase.SetAlarmAsync(alarmResult);
                }
                else
                {
                    UpdateUIEventHelper.WasTriggered = false;
                }

                UpdateUIEventHelper.UpdateUI(this, alarmResult?.Id ?? 0);
            }
            catch (Exception ex)
            {
                Log.Error("ActiveAlarmDetailsActivity", ex.Message);
            }
        }

        #endregion

        private async void CheckUserAccess()
        {
            // Offline starts skip the access check and keep the current session.
            if (!NetworkHelper.HasInternet())
            {
                return;
            }

            var authorized = await _userService.CheckForAccessAsync(UserInfo.Id);

            // Denied access clears the stored token and the authenticated flag, so later
            // registrations take the unregister-only path.
            if (!authorized)
            {
                SettingsHelper.AuthToken = "";
                SettingsHelper.IsAuthenticated = false;

                Intent intent = new Intent(this, typeof(LoginActivity));
                // NewTask with ClearTask empties the back stack, so pressing back on the login
                // screen cannot return here.
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
                StartActivity(intent);
                Finish();
            }
        }

        public void OnBeaconServiceConnect()
        {
        }
    }
}
