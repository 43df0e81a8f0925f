/*
 * Signs the user in and prepares the app before moving on to MainActivity. On create it sends
 * first-time users to LoginFirstActivity and already signed-in users to MainActivity, each as a
 * new task, and builds the login screen either way. A successful login loads the current user,
 * selects or creates a per-account local database file, and loads configuration values. It then
 * stores the user's device Id and settings in SettingsHelper before starting MainActivity.
 * OnSwipeTouchListener receives the activity's touches and hides the soft keyboard on a downward
 * fling.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;
using Autofac;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.LocalDatabase;
using IxvoNix.Core.Models;

namespace IxvoNix.Android
{
	[Activity(Label = "IxvoNix", MainLauncher = true, Icon = "@drawable/logo")]
	public class LoginActivity : Activity
	{
        EditText txtUsername;
        EditText txtPassword;

        TextView tvError;

        Button btnLogin;

        LinearLayout _linearLayout;

        IAuthenticationService _authService;
        IDeviceService _deviceService;
        IUserService _userService;
        IConfigurationService _configurationService;
        ISettingsService _settingsService;

        /// <summary>
        /// It is fed through OnTouchEvent, which only receives touches that no child view handled.
        /// </summary>
        public GestureDetector _gestureDetector { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
		{
            base.OnCreate(savedInstanceState);

            // These checks do not return, so the setup below still runs. ClearTask with NewTask
            // starts the target as the root of a fresh task.
            if (SettingsHelper.FirstUse)
            {
                var firstUseIntent = new Intent(this, typeof(LoginFirstActivity));
                firstUseIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                this.StartActivity(firstUseIntent);
            }

            if (SettingsHelper.IsAuthenticated)
            {
                var mainActivityIntent = new Intent(this, typeof(MainActivity));
                mainActivityIntent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                this.StartActivity(mainActivityIntent);
            }

            SetContentView(Resource.Layout.activity_login);

            _authService = MainApplication.Container.Resolve<IAuthenticationService>();
            _deviceService = MainApplication.Container.Resolve<IDeviceService>();
            _userService = MainApplication.Container.Resolve<IUserService>();
            _configurationService = MainApplication.Container.Resolve<IConfigurationService>();
            _settingsService = MainApplication.Container.Resolve<ISettingsService>();

            txtUsername = FindViewById<EditText>(Resource.Id.editTextUsername);
            txtPassword = FindViewById<EditText>(Resource.Id.editTextPassword);

            btnLogin = FindViewById<Button>(Resource.Id.btnLogin);

			tvError = FindViewById<TextView>(Resource.Id.textViewError);

			_linearLayout = FindViewById<LinearLayout>(Resource.Id.llMain);

            OnSwipeTouchListener onSwipeTouchListener = new OnSwipeTouchListener(this);
            _gestureDetector = new GestureDetector(this, onSwipeTouchListener);

            btnLogin.Click += BtnLogin_ClickAsync;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            _gestureDetector.OnTouchEvent(e);
            return base.OnTouchEvent(e);
        }

        private async void BtnLogin_ClickAsync(Object sender, EventArgs e)
        {
            btnLogin.Enabled = false;
            btnLogin.Alpha = 0.5f;

            // An empty username or password skips the service call and shows the not-supplied
            // error instead.
            if (txtUsername.Text != "" && txtPassword.Text != "")
            {
                // Success is read from SettingsHelper.IsAuthenticated afterwards, not from this
                // call's result.
                await _authService.AuthenticateAsync(txtUsername.Text, txtPassword.Text);

                if (SettingsHelper.IsAuthenticated)
                {
                    // This comes first because the steps after it read UserInfo.Email and
                    // UserInfo.Id.
                    await _userService.GetCurrentUserAsync(txtUsername.Text);

                    await CreateDataBaseAsync();
                    // Not awaited, so its three lookups and the new ClientId may still be pending
                    // when MainActivity starts.
                    GetConfigurationAsync();
                    await CheckDeviceAsync();
                    await CheckSettingsAsync();

                    // On success the button stays disabled, because this screen is replaced by the
                    // new task.
                    var intent = new Intent(this, typeof(MainActivity));
                    intent.AddFlags(ActivityFlags.ClearTask | ActivityFlags.NewTask);
                    this.StartActivity(intent);
                }
                else
                {
                    tvError.Text = this.GetText(Resource.String.erroremailorpasswordisnotcorrect);
                    tvError.Visibility = ViewStates.Visible;

                    // After a failed sign-in the button is restored so the user can try again.
                    btnLogin.Enabled = true;
                    btnLogin.Alpha = 1f;
                }
            }
            else
            {
                tvError.Text = this.GetText(Resource.String.erroremailorpasswordisnotsupplied);
                tvError.Visibility = ViewStates.Visible;

                btnLogin.Enabled = true;
                btnLogin.Alpha = 1f;
            }
        }

        private async Task CreateDataBaseAsync()
        {
            var sqliteFilename = "IxvoNix_LocalDatbase_" + UserInfo.Email + ".db";
            string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal); // Documents folder
            SettingsHelper.DbFilePath = Path.Combine(documentsPath, sqliteFilename);

            // DbFilePath is set on every login, but CreateDb runs only when that file does not
            // exist yet.
            if (!File.Exists(SettingsHelper.DbFilePath))
            {
                await LocalDatabase.CreateDb();
            }
        }

        private async void GetConfigurationAsync()
        {
            var hubName = await _configurationService.GetConfigurationAsync("hub_name");
            // A missing configuration entry stores null rather than throwing.
            SettingsHelper.HubName = hubName?.Value;

            var hubConnection = await _configurationService.GetConfigurationAsync("hub_connection");
            SettingsHelper.HubConnection = hubConnection?.Value;

            var twilioNumber = await _configurationService.GetConfigurationAsync("twilio_phone_number");
            SettingsHelper.TwlioNumber = twilioNumber?.Value;

            // A new random client Id is generated on every login.
            SettingsHelper.ClientId = "mobile-" + Guid.NewGuid().ToString();
        }

        /// <summary>
        /// When no device comes back, DeviceId keeps its previous value; the login handler ignores
        /// the boolean result.
        /// </summary>
        private async Task<bool> CheckDeviceAsync()
        {
            var device = await _deviceService.GetDeviceForUserAsync(UserInfo.Id);
            if (device != null)
            {
                SettingsHelper.DeviceId = device.Id;
                return true;
            }
            return false;
        }

        private async Task<bool> CheckSettingsAsync()
        {
            var settings = await _settingsService.GetSettingsAsync(UserInfo.Id);
            if (settings != null)
            {
                SettingsHelper.DeviceName = settings.DeviceName;
                SettingsHelper.FlicEvent = settings.FlicEventType;
                SettingsHelper.BeaconsEnabled = settings.BeaconsEnabled;

                // Reached only when settings exist; otherwise the three SettingsHelper values stay
                // as they were and no scanning change is reported.
                MainApplication.ScanningChanged(this, settings.BeaconsEnabled);

                return true;
            }

            return false;
        }
    }

    public class OnSwipeTouchListener : GestureDetector.SimpleOnGestureListener
    {
        private Activity _activity;

        public OnSwipeTouchListener(Activity activity)
        {
            _activity = activity;
        }

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            // Measured in pixels of vertical travel; the velocity is not checked.
            float SWIPE_THRESHOLD = 50f;

            // The difference is positive only when the finger moved down, so upward flings leave
            // the keyboard open. Example: a move from y 100 to y 180 gives 80 and hides the
            // keyboard; a move from 100 to 140 gives 40 and does not.
            if(e2.GetY() - e1.GetY() > SWIPE_THRESHOLD)
            {
                HideKeyboard();
            }

            // Returns the base result, so the fling is not reported as consumed.
            return base.OnFling(e1, e2, velocityX, velocityY);
        }

        public void HideKeyboard()
        {
            try
            {
                // With no focused view there is no window token to hide the keyboard from, so
                // nothing is done.
                if (_activity.CurrentFocus != null)
                {
                    // Hide keyboard 
                    var inputMethodManager = (global::Android.Views.InputMethods.InputMethodManager)_activity.GetSystemService(Context.InputMethodService);
                    inputMethodManager.HideSoftInputFromWindow(_activity.CurrentFocus.WindowToken, global::Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
                }
            }
            catch (Exception exception)
            {
                Log.Error("ActiveAlarmDetailsActivity", exception.Message);
            }
        }
    }
}
