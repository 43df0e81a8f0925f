/*
 * Starts the app process by building a container of singleton services, setting up beacon scanning
 * and tracking the current activity. Once the beacon service binds, it registers itself as the
 * range listener. If beacons are enabled in settings, it then starts ranging and shows a
 * persistent notification. Activities turn scanning on or off through the static ScanningChanged,
 * which raises an event that this instance handles by starting or stopping ranging. Each ranging
 * callback stores the nearest beacon in GlobalBeacon.Closest, or clears it when no beacon is seen.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using AltBeaconOrg.BoundBeacon;
using AltBeaconOrg.BoundBeacon.Powersave;
using AltBeaconOrg.BoundBeacon.Startup;
using Autofac;
using Plugin.CurrentActivity;
using IxvoNix.Core.EventArg;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using IxvoNix.Core.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxvoNix.Android
{
    [Application(Label = "IxvoNix Mobile")]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks, IBootstrapNotifier, IBeaconConsumer, IRangeNotifier
    {
        private const string TAG = "AndroidProximityReferenceApplication";

        /// <summary>
        /// Static, so it can be read without an instance; it changes only through ActivityPaused
        /// and ActivityResumed.
        /// </summary>
        static bool ActivityVisibile;
        /// <summary>
        /// One fixed id, so each start reuses the same notification channel.
        /// </summary>
        string _channelId = "ixvonix_beacon_channel";
        BeaconManager _beaconManager;
        RegionBootstrap _regionBootstrap;
        Region _backgroundRegion;
        BackgroundPowerSaver _backgroundPowerSaver;

        /// <summary>
        /// Static and assigned in OnCreate, so services must not be resolved before the application
        /// has been created.
        /// </summary>
        public static IContainer Container { get; set; }

        public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer)
        {

        }
        public override void OnCreate()
        {
            base.OnCreate();

            RegisterActivityLifecycleCallbacks(this);

            SetupIoc();

            // The beacon manager is set up before Bind, so the parser and scan periods are in
            // place when the service connects.
            _beaconManager = BeaconManager.GetInstanceForApplication(this);
            var beaconParser = new BeaconParser();
            // The layout has a 16-byte first identifier at bytes 4-19, two 2-byte identifiers at
            // 20-21 and 22-23, and a power byte at 24. This is why Id1, Id2 and Id3 are read in
            // DidRangeBeaconsInRegion.
            beaconParser.SetBeaconLayout("m:2-3=0215,i:4-19,i:20-21,i:22-23,p:24-24");
            _beaconManager.BeaconParsers.Add(beaconParser);
            // With every identifier null, the region matches any beacon the parser accepts. The
            // same region is used for bootstrapping, starting ranging and stopping ranging.
            _backgroundRegion = new Region("backgroundRegion", null, null, null);
            _regionBootstrap = new RegionBootstrap(this, _backgroundRegion);
            _backgroundPowerSaver = new BackgroundPowerSaver(this);
            // The waits are in milliseconds: 30 seconds between scans in the background and 10
            // seconds in the foreground.
            _beaconManager.SetBackgroundBetweenScanPeriod(30000L);
            _beaconManager.SetForegroundBetweenScanPeriod(10000L);

            // Binding is asynchronous; OnBeaconServiceConnect runs once the service is ready, and
            // ranging is only started from there or from the event below.
            _beaconManager.Bind(this);
            MainApplication.ScanningEnabledChanged += MainApplication_ScanningEnabledChanged;
        }

        /// <summary>
        /// Registers each service once for its interface. Every resolve of an interface returns the
        /// same instance for the life of the container.
        /// </summary>
        private void SetupIoc()
        {
            var builder = new ContainerBuilder();

            builder.RegisterType<AlarmBeaconsService>().As<IAlarmBeaconsService>().SingleInstance();
            builder.RegisterType<AlarmGroupService>().As<IAlarmGroupService>().SingleInstance();
            builder.RegisterType<AlarmService>().As<IAlarmService>().SingleInstance();
            builder.RegisterType<AlarmUpdateService>().As<IAlarmUpdateService>().SingleInstance();
            builder.RegisterType<AuthenticationService>().As<IAuthenticationService>().SingleInstance();
            builder.RegisterType<ConfigurationService>().As<IConfigurationService>().SingleInstance();
            builder.RegisterType<DeviceService>().As<IDeviceService>().SingleInstance();
            builder.RegisterType<LocationService>().As<ILocationService>().SingleInstance();
            builder.RegisterType<MessageService>().As<IMessageService>().SingleInstance();
            builder.RegisterType<NotificationService>().As<INotificationService>().SingleInstance();
            builder.RegisterType<PassiveAlarmService>().As<IPassiveAlarmService>().SingleInstance();
            builder.RegisterType<SettingsService>().As<ISettingsService>().SingleInstance();
            builder.RegisterType<UserService>().As<IUserService>().SingleInstance();
            builder.RegisterType<WorkPlanService>().As<IWorkPlanService>().SingleInstance();
            builder.RegisterType<WorkWeekService>().As<IWorkWeekService>().SingleInstance();
            builder.RegisterType<TriggersService>().As<ITriggersService>().SingleInstance();

            Container = builder.Build();
        }

        /// <summary>
        /// Maps the flag carried by the event straight onto starting or stopping ranging. Each call
        /// also shows or removes the notification.
        /// </summary>
        private void MainApplication_ScanningEnabledChanged(object sender, ScanningEnabledChangedEventArgs e)
        {
            if (e.Enabled)
            {
                StartRanging();
            }
            else
            {
                StopRanging();
            }
        }

        public override void OnTerminate()
        {
            base.OnTerminate();

            UnregisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// Created, started and resumed all point the plugin at the newest activity, so it follows
        /// whichever screen came forward last.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        { }

        public void OnActivityPaused(Activity activity)
        { }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        { }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        { }

        public static bool IsActivityVisible() => ActivityVisibile;

        public static event EventHandler<ScanningEnabledChangedEventArgs> ScanningEnabledChanged;

        /// <summary>
        /// The activity is passed as the event sender. The handler subscribed in OnCreate ignores
        /// it and reads only the flag.
        /// </summary>
        internal static void ScanningChanged(Activity activity, bool beaconsEnabled)
        {
            ScanningEnabledChanged?.Invoke(activity, new ScanningEnabledChangedEventArgs(beaconsEnabled));
        }

        public static void ActivityPaused() => ActivityVisibile = false;
        public static void ActivityResumed() => ActivityVisibile = true;

        /// <summary>
        /// Builds a notification that cannot be swiped away and that opens MainActivity when
        /// tapped. It is posted under id 0, the same id RemoveNotification cancels.
        /// </summary>
        private void SetupNotification()
        {
            var mainIntent = new Intent(this, typeof(MainActivity));

            // UpdateCurrent replaces the extras of an existing pending intent with request code 0
            // instead of creating a second one.
            var pendinIntent = PendingIntent.GetActivity(this, 0, mainIntent, PendingIntentFlags.UpdateCurrent);

            // Sound and vibration are applied to the channel below, before
            // CreateNotificationChannel, because Android fixes those channel settings once the
            // channel exists.
            var notificationChannel = new NotificationChannel(_channelId, GetText(Resource.String.notification_channel_insensitive), NotificationImportance.Default);

            NotificationCompat.Builder builder = new NotificationCompat.Builder(this)
                .SetSmallIcon(Resource.Drawable.ic_stat_ixvonix)
                .SetColor(Color.ParseColor("#10a098"))
                .SetContentTitle(GetText(Resource.String.nc_header))
                .SetContentText(GetText(Resource.String.nc_description))
                .SetAutoCancel(true)
                .SetContentIntent(pendinIntent)
                .SetChannelId(_channelId)
                .SetLights(Color.Red, 3000, 3000);

            if (SettingsHelper.SoundEnabled)
            {
                // The stored sound value is prefixed with "content:" to form the URI.
                var soundUri = global::Android.Net.Uri.Parse("content:" + SettingsHelper.SoundUri);
                notificationChannel.SetSound(soundUri, null);
            }
            if (SettingsHelper.VibrationEnabled)
            {
                // Android patterns start with an off period: wait 200 ms, then vibrate for 1000
                // ms.
                builder.SetVibrate(new long[] { 200, 1000 });
                notificationChannel.SetVibrationPattern(new long[] { 200, 1000 });
            }

            global::Android.App.Notification note = builder.Build();

            // These flags are set after Build, on the finished notification, which keeps it in
            // place despite SetAutoCancel.
            note.Flags = NotificationFlags.NoClear | NotificationFlags.OngoingEvent;

            NotificationManager nMgr = (NotificationManager)GetSystemService(Context.NotificationService);
            nMgr.CreateNotificationChannel(notificationChannel);
            nMgr.Notify(0, note);
        }

        private void RemoveNotification()
        {
            NotificationManager notificationManager = GetSystemService(Context.NotificationService) as NotificationManager;
            notificationManager.Cancel(0);
        }

        public void DidDetermineStateForRegion(int state, Region region) { }

        public void DidEnterRegion(Region region) { }

        public void DidExitRegion(Region region) { }

        /// <summary>
        /// Sorts a copy by ascending distance and keeps only the first. For example, distances of
        /// 2.5, 0.8 and 4.0 give the beacon at 0.8. Its identifiers are stored as strings.
        /// </summary>
        public void DidRangeBeaconsInRegion(ICollection<AltBeaconOrg.BoundBeacon.Beacon> beacons, Region region)
        {
            List<AltBeaconOrg.BoundBeacon.Beacon> beaconList = new List<AltBeaconOrg.BoundBeacon.Beacon>();

            if (beacons.Count > 0)
            {
                beaconList = beacons.OrderBy(b => b.Distance).ToList();

                var closest = beaconList.FirstOrDefault();

                GlobalBeacon.Closest = new SharedBeacon()
                {
                    Id1 = closest.Id1.ToString(),
                    Id2 = closest.Id2.ToString(),
                    Id3 = closest.Id3.ToString(),
                    Distance = closest.Distance
                };
            }
            else
            {
                // An empty scan clears the shared value, so a beacon that has gone out of range is
                // not reported as closest.
                if (GlobalBeacon.Closest != null)
                    GlobalBeacon.Closest = null;
            }
        }

        public void OnBeaconServiceConnect()
        {
            // The notifier must be added before ranging starts, or the results would not reach
            // DidRangeBeaconsInRegion.
            _beaconManager.AddRangeNotifier(this);

            if (SettingsHelper.BeaconsEnabled)
            {
                StartRanging();
            }
        }

        /// <summary>
        /// Shows the notification first and then begins ranging in the match-all region.
        /// </summary>
        public void StartRanging()
        {
            SetupNotification();
            _beaconManager.StartRangingBeaconsInRegion(_backgroundRegion);
        }

        /// <summary>
        /// Mirrors StartRanging: removes notification 0, then stops ranging the same region object.
        /// </summary>
        public void StopRanging()
        {
            RemoveNotification();
            _beaconManager.StopRangingBeaconsInRegion(_backgroundRegion);
        }
    }
}
