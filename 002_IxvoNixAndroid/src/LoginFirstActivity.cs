/*
 * Runs the first-login screen: it takes a service address, username and password, pings the
 * address, stores it, then authenticates. On success it loads the current user, starts reading hub
 * settings, builds a per-user local database, and makes sure the server holds a device record and
 * a settings record for the user. It then checks for a work week or plan and opens either
 * MainActivity or WorkingHoursActivity. State is shared through the static SettingsHelper and
 * UserInfo. The helper methods read UserInfo, so they run only after the current user has been
 * fetched.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Autofac;
using IxvoNix.Core;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Http.Models;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.LocalDatabase;
using IxvoNix.Core.Models;

namespace IxvoNix.Android
{
    [Activity(Label = "First Login")]
    public class LoginFirstActivity : Activity
    {
        private EditText txtUsername;
        private EditText txtPassword;
        private EditText txtService;
        private TextView tvError;
        private Button btnLogin;

        /// <summary>
        /// Resolved once in OnCreate from the application's Autofac container and used by the login
        /// handler and its helpers.
        /// </summary>
        private IAuthenticationService _authService;
        private IDeviceService _deviceService;
        private IUserService _userService;
        private IConfigurationService _configurationService;
        private ISettingsService _settingsService;
        private IWorkPlanService _workPlanService;
        private IWorkWeekService _workWeekService;

        /// <summary>
        /// The Android ID read in OnCreate, sent as UniqueId when a new device record is created.
        /// </summary>
        private string _uniqueId;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.loginfirst);

            _authService = MainApplication.Container.Resolve<IAuthenticationService>();
            _deviceService = MainApplication.Container.Resolve<IDeviceService>();
            _userService = MainApplication.Container.Resolve<IUserService>();
            _configurationService = MainApplication.Container.Resolve<IConfigurationService>();
            _settingsService = MainApplication.Container.Resolve<ISettingsService>();
            _workPlanService = MainApplication.Container.Resolve<IWorkPlanService>();
            _workWeekService = MainApplication.Container.Resolve<IWorkWeekService>();

            txtUsername = FindViewById<EditText>(Resource.Id.first_txtUsername);
            txtPassword = FindViewById<EditText>(Resource.Id.first_txtPassword);
            txtService = FindViewById<EditText>(Resource.Id.first_txtService);
            btnLogin = FindViewById<Button>(Resource.Id.first_btnLogin);
            tvError = FindViewById<TextView>(Resource.Id.first_errorTxt);

            btnLogin.Click += BtnLogin_ClickAsync;

            // Read after the views are wired so it is ready before the button can be pressed.
            _uniqueId = global::Android.Provider.Settings.Secure.GetString(ContentResolver, global::Android.Provider.Settings.Secure.AndroidId);
        }

        /// <summary>
        /// The button is disabled first to block repeat taps while the awaits run. Every failure
        /// path re-enables it and returns it to full opacity. On success it stays disabled because
        /// the screen navigates away.
        /// </summary>
        private async void BtnLogin_ClickAsync(object sender, EventArgs e)
        {
            btnLogin.Enabled = false;
            btnLogin.Alpha = .5f;

            #region Pinging webservice
            // An empty field skips the ping and shows the empty-destination error instead.
            if (txtService.Text != "")
            {
                // The address is trimmed before the ping, and the same trimmed text is stored
                // below.
                bool pingSuccessful = await PingWebService.Ping(txtService.Text.Trim());

                if (!pingSuccessful)
                {
                    tvError.Text = GetText(Resource.String.login_serviceError);
                    tvError.Visibility = global::Android.Views.ViewStates.Visible;
                    btnLogin.Enabled = true;
                    btnLogin.Alpha = 1f;
                    return;
                }
            }
            else
            {
                tvError.Text = GetText(Resource.String.login_destinationEmpty);
                tvError.Visibility = global::Android.Views.ViewStates.Visible;
                btnLogin.Enabled = true;
                btnLogin.Alpha = 1f;
                return;
            }
            #endregion

            // Stored only after a successful ping and before any of the service calls below.
            SettingsHelper.WebService = txtService.Text.Trim();

            if (txtUsername.Text != "" && txtPassword.Text != "")
            {
                // The return value is not read. Success is judged from
                // SettingsHelper.IsAuthenticated on the next line.
                await _authService.AuthenticateAsync(txtUsername.Text, txtPassword.Text);

                if (SettingsHelper.IsAuthenticated)
                {
                    await _userService.GetCurrentUserAsync(txtUsername.Text);
                    // Started without awaiting. It returns at its first await, so the steps below
                    // go on while the configuration values arrive.
                    GetConfigurationAsync();

                    // Runs before CheckWorkplanAsync, which writes the work week and plan into
                    // this database.
                    await CreateDataBaseAsync();

                    // Check if device is already created for the customer
                    // If none exist, create one with the specified id
                    bool deviceExist = await CheckDeviceAsync();

                    if(!deviceExist)
                    {
                        await CreateDeviceAsync();
                    }

                    bool settingsExist = await CheckSettingsAsync();

                    // Check if beacons settings are already added
                    if (!settingsExist)
                    {
                        // Create settings for user
                        await CreateSettingsAsync();
                    }

                    // Check if workplan and workweek exist
                    bool workweekExist = await CheckWorkplanAsync();

                    // Open next activity
                    if (workweekExist)
                    {
                        // Open mainactivity
                        Intent intent = new Intent(this, typeof(MainActivity));
                        // ClearTask with NewTask empties the back stack, so pressing Back from the
                        // main screen does not return to this login.
                        intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                        StartActivity(intent);
                    }
                    else
                    {
                        // Open workingHoursActivity
                        Intent intent = new Intent(this, typeof(WorkingHoursActivity));
                        // No flags here, so this screen stays on the back stack beneath the
                        // working-hours screen.
                        StartActivity(intent);
                    }

                    // Cleared only after navigation has started. CreateDataBaseAsync checks this
                    // flag, so an existing database file is deleted only while it is still true.
                    SettingsHelper.FirstUse = false;
                }
                else
                {
                    // Authentication ran but did not set IsAuthenticated.
                    tvError.Text = GetText(Resource.String.login_wrongCreds);
                    tvError.Visibility = global::Android.Views.ViewStates.Visible;
                    btnLogin.Enabled = true;
                    btnLogin.Alpha = 1f;
                }
            }
            else
            {
                // Reached when either field is empty. Both must be non-empty to attempt a login.
                tvError.Text = GetText(Resource.String.login_emptyCreds);
                tvError.Visibility = global::Android.Views.ViewStates.Visible;
                btnLogin.Enabled = true;
                btnLogin.Alpha = 1f;
            }
        }

        /// <summary>
        /// Returns true and caches the server's device id in SettingsHelper when a device exists
        /// for the user. A null device returns false and leaves DeviceId unchanged.
        /// </summary>
        private async Task<bool> CheckDeviceAsync()
        {
            Device device = await _deviceService.GetDeviceForUserAsync(UserInfo.Id);

            if (device != null)
            {
                SettingsHelper.DeviceId = device.Id;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies an existing server settings record into SettingsHelper and applies its beacon
        /// flag to scanning straight away. It returns false when no record exists.
        /// </summary>
        private async Task<bool> CheckSettingsAsync()
        {
            Settings settings = await _settingsService.GetSettingsAsync(UserInfo.Id);

            if (settings != null)
            {
                SettingsHelper.DeviceName = settings.DeviceName;
                SettingsHelper.FlicEvent = settings.FlicEventType;
                SettingsHelper.BeaconsEnabled = settings.BeaconsEnabled;

                // Update beacon scanning
                MainApplication.ScanningChanged(this, settings.BeaconsEnabled);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true in two cases. The first is when a work week exists for the current week:
        /// that week and its plan are fetched and saved to the local database. The second is when
        /// the user has at least one work plan, and nothing is saved in that case. It returns false
        /// if the list is null or empty.
        /// </summary>
        private async Task<bool> CheckWorkplanAsync()
        {
            // Get current workweek for user
            var workweek = await _workWeekService.GetWorkWeekForUserAsync(UserInfo.Id, DateHelper.GetCurrentWeek());

            if (workweek != null)
            {
                // Get workplan for workweek
                WorkPlan workplan = await _workPlanService.GetWorkPlanAsync(workweek.WorkPlanId);

                // Add workweek to database
                var workWeekSuccess = await LocalDatabase.AddWorkWeekAsync(workweek);

                // Add workplan to database
                await LocalDatabase.AddWorkPlanAsync(workplan);

                return true;
            }

            // Check if any workplan is available for the user
            // Choose the first
            var allWorkPlans = await _workPlanService.GetAllWorkPlansForUserAsync(UserInfo.Id);

            if (allWorkPlans != null && allWorkPlans.Count > 0)
            {

                WorkPlan workplan = allWorkPlans.FirstOrDefault();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Registers this phone for the user. The name is UserInfo.Name followed by "'s device",
        /// and the OS version is the Android release string. DeviceId is set only when the service
        /// returns a non-null device.
        /// </summary>
        private async Task CreateDeviceAsync()
        {
            Device device = new Device()
            {
                OsVersion = global::Android.OS.Build.VERSION.Release,
                Name = UserInfo.Name + "'s device",
                Os = "Android",
                UserId = UserInfo.Id,
                UniqueId = _uniqueId
            };

            Device createDevice = await _deviceService.CreateDevice(device);

            if (createDevice != null)
            {
                SettingsHelper.DeviceId = createDevice.Id;
            }
        }

        /// <summary>
        /// Creates a default record with FlicEventType 0, an empty DeviceName and beacons off. On a
        /// non-null result, those same defaults are copied into SettingsHelper.
        /// </summary>
        private async Task CreateSettingsAsync()
        {
            Settings settings = new Settings()
            {
                UserId = UserInfo.Id,
                FlicEventType = 0,
                DeviceName = "",
                BeaconsEnabled = false
            };

            Settings createSettings = await _settingsService.CreateSettingsAsync(settings);

            if (createSettings != null)
            {
                SettingsHelper.FlicEvent = settings.FlicEventType;
                SettingsHelper.DeviceName = settings.DeviceName;
                SettingsHelper.BeaconsEnabled = settings.BeaconsEnabled;
            }
        }

        /// <summary>
        /// Looks up three configuration keys in turn. The null-conditional access stores null for
        /// any key the service does not return. ClientId gets a new "mobile-" plus GUID value on
        /// each call.
        /// </summary>
        private async void GetConfigurationAsync()
        {
            var hubName = await _configurationService.GetConfigurationAsync("hub_name");
            SettingsHelper.HubName = hubName?.Value;

            var hubConnection = await _configurationService.GetConfigurationAsync("hub_connection");
            SettingsHelper.HubConnection = hubConnection?.Value;

            var twilioNumber = await _configurationService.GetConfigurationAsync("twilio_phone_number");
            SettingsHelper.TwlioNumber = twilioNumber?.Value;

            SettingsHelper.ClientId = "mobile-" + Guid.NewGuid().ToString();
        }

        #region CreateDatabaseAsync
        private async Task CreateDataBaseAsync()
        {
            string folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

            // The file name includes the user's email, so each account gets its own database file,
            // for example IxvoNix_LocalDatbase_<email>.db in the documents folder.
            SettingsHelper.DbFilePath = Path.Combine(folderPath, "IxvoNix_LocalDatbase_" + UserInfo.Email + ".db");

            // On first use, any leftover file at this path is removed so CreateDb starts from an
            // empty database. Later logins keep the existing file.
            if (SettingsHelper.FirstUse && File.Exists(SettingsHelper.DbFilePath))
            {
                File.Delete(SettingsHelper.DbFilePath);
            }
            
            await LocalDatabase.CreateDb();
        }
        #endregion
    }
}
