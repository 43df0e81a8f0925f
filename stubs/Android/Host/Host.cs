// Part of the phone stand-in (no Android counterpart class): what Android's system does for the app:
// the activity stack and its lifecycle, system services, broadcasts, permissions, connectivity, focus and
// what the user sees (dialogs, toasts, notifications, started external intents, alarms).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;

namespace Android
{
	public static partial class Host
	{
		public static UiLoop Loop { get; private set; }
		public static ResourceTable Res { get; private set; }
		public static Application Application { get; private set; }
		public static Assembly App { get; private set; }

		public static readonly List<Activity> Stack = new List<Activity>();
		public static Activity Top => Stack.LastOrDefault();
		public static readonly List<Dialog> Dialogs = new List<Dialog>();
		/// <summary>The dialogs on the screen: those of the top activity (another activity's stay behind it).</summary>
		public static IEnumerable<Dialog> ShownDialogs => Dialogs.Where(d => d.Context == Top || !(d.Context is Activity));
		public static readonly ConcurrentQueue<string> Toasts = new ConcurrentQueue<string>();
		public static readonly ConcurrentQueue<Intent> Started = new ConcurrentQueue<Intent>();
		public static readonly SortedDictionary<int, Notification> Notifications = new SortedDictionary<int, Notification>();
		public static readonly List<(long At, PendingIntent Operation)> Alarms = new List<(long, PendingIntent)>();
		public static bool NetworkOn = true;
		public static bool KeyboardShown;
		/// <summary>A picker (e.g. the ringtone picker) started for a result, waiting for the user's pick.</summary>
		public static (Activity Caller, int RequestCode, Intent Intent)? Picker;

		static readonly HashSet<string> Dangerous = new HashSet<string> { Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation };
		static readonly HashSet<string> Granted = new HashSet<string>();
		static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Receivers = new List<(BroadcastReceiver, IntentFilter)>();
		static readonly Dictionary<string, object> SystemServices = new Dictionary<string, object>();
		static View _focus;

		/// <summary>Loads the app's resources and starts the UI thread.</summary>
		public static void Boot(Assembly app)
		{
			App = app;
			Res = new ResourceTable(app);
			Loop = new UiLoop();
		}

		/// <summary>Creates the [Application] class as Xamarin does (handle constructor), then OnCreate. On the UI thread.</summary>
		public static void CreateApplication()
		{
			var type = App.GetTypes().First(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
			Application = (Application)Activator.CreateInstance(type, IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
			Application.OnCreate();
		}

		/// <summary>Starts the MainLauncher activity as the launcher does.</summary>
		public static void Launch()
		{
			var type = App.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			StartActivity(Application, new Intent(Application, type).AddFlags(ActivityFlags.NewTask), -1);
		}

		/// <summary>Ends every activity, as killing the process does (the app's own statics stay).</summary>
		public static void Kill()
		{
			foreach (var a in Stack.ToList())
				Destroy(a);
			Stack.Clear();
			Dialogs.Clear();
			Picker = null;
			Receivers.Clear();
		}

		/// <summary>A new phone: nothing running, nothing posted or set, permissions not yet granted, network on.</summary>
		public static void Reset()
		{
			Kill();
			while (Toasts.TryDequeue(out _)) { }
			while (Started.TryDequeue(out _)) { }
			while (Loop.Errors.TryDequeue(out _)) { }
			lock (Notifications)
				Notifications.Clear();
			lock (Alarms)
				Alarms.Clear();
			Granted.Clear();
			NetworkOn = true;
			KeyboardShown = false;
		}

		public static void StartActivity(Context from, Intent intent, int requestCode)
		{
			var type = intent.Component ?? FilterTarget(intent.Action);
			if (type == null)
			{
				Started.Enqueue(intent);
				if (requestCode >= 0)
					Picker = (from as Activity, requestCode, intent);
				return;
			}
			Loop.Post(() => LaunchActivity(type, intent, from as Activity, requestCode));
		}

		static Type FilterTarget(string action) => action == null ? null : App.GetTypes().FirstOrDefault(t =>
			typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));

		static void LaunchActivity(Type type, Intent intent, Activity caller, int requestCode)
		{
			if ((intent.Flags & (ActivityFlags.NewTask | ActivityFlags.ClearTask)) == (ActivityFlags.NewTask | ActivityFlags.ClearTask))
			{
				foreach (var old in Stack.ToList())
					Destroy(old);
				Stack.Clear();
			}
			var previous = Top;
			if (previous != null)
				Pause(previous);
			KeyboardShown = false;
			var a = (Activity)Activator.CreateInstance(type);
			a.Intent = intent;
			a.Title = type.GetCustomAttribute<ActivityAttribute>()?.Label;
			a.Caller = requestCode >= 0 ? caller : null;
			a.RequestCode = requestCode;
			Stack.Add(a);
			a.State = Activity.Lifecycle.Created;
			a.PerformCreate();
			if (!a.IsFinishing)
				Resume(a);
			if (previous != null && previous != Top)
				Stop(previous);
		}

		internal static void FinishActivity(Activity a)
		{
			if (!Stack.Contains(a))
				return;
			var wasTop = a == Top;
			Pause(a);
			Stack.Remove(a);
			if (a.Caller != null && Stack.Contains(a.Caller))
				a.Caller.PerformActivityResult(a.RequestCode, a.ResultCode, a.ResultData);
			if (wasTop && Top != null)
				Resume(Top);
			Destroy(a);
		}

		/// <summary>The user's pick in a system picker (the answer the picker activity sends back).</summary>
		public static void DeliverPick(Result result, Intent data)
		{
			var picker = Picker.Value;
			Picker = null;
			picker.Caller.PerformActivityResult(picker.RequestCode, result, data);
		}

		internal static void Pause(Activity a)
		{
			if (a.State == Activity.Lifecycle.Resumed)
				a.PerformPause();
		}

		internal static void Stop(Activity a)
		{
			Pause(a);
			if (a.State == Activity.Lifecycle.Started || a.State == Activity.Lifecycle.Paused)
				a.PerformStop();
		}

		internal static void Resume(Activity a)
		{
			if (a.State == Activity.Lifecycle.Created || a.State == Activity.Lifecycle.Stopped)
				a.PerformStart(a.State == Activity.Lifecycle.Stopped);
			if (a.State != Activity.Lifecycle.Resumed)
				a.PerformResume();
		}

		static void Destroy(Activity a)
		{
			Stop(a);
			if (a.State != Activity.Lifecycle.Destroyed)
				a.PerformDestroy();
			Dialogs.RemoveAll(d => d.Context == a);
		}

		/// <summary>Delivers a broadcast on the UI thread: explicit ones to their receiver class, others by action.</summary>
		public static void SendBroadcast(Intent intent)
		{
			Loop.Post(() =>
			{
				if (intent.Component != null)
				{
					((BroadcastReceiver)Activator.CreateInstance(intent.Component)).OnReceive(Application, intent);
					return;
				}
				foreach (var r in Receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).ToList())
					r.Receiver.OnReceive(Application, intent);
				foreach (var t in App.GetTypes().Where(t => typeof(BroadcastReceiver).IsAssignableFrom(t) && !t.IsAbstract
					&& t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action))))
					((BroadcastReceiver)Activator.CreateInstance(t)).OnReceive(Application, intent);
			});
		}

		internal static void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => Receivers.Add((receiver, filter));

		internal static object GetSystemService(string name)
		{
			lock (SystemServices)
			{
				if (!SystemServices.TryGetValue(name, out var service))
				{
					service = name switch
					{
						Context.NotificationService => new NotificationManager(),
						Context.AlarmService => new AlarmManager(),
						Context.InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
						Context.ConnectivityService => new Android.Net.ConnectivityManager(),
						_ => null,
					};
					SystemServices[name] = service;
				}
				return service;
			}
		}

		internal static Permission CheckPermission(string permission) =>
			Res.Permissions.Contains(permission) && (!Dangerous.Contains(permission) || Granted.Contains(permission)) ? Permission.Granted : Permission.Denied;

		/// <summary>The device's user grants what the app declared and asks for.</summary>
		internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
		{
			foreach (var p in permissions.Where(Res.Permissions.Contains))
				Granted.Add(p);
			Loop.Post(() => activity.PerformPermissionsResult(requestCode, permissions, permissions.Select(CheckPermission).ToArray()));
		}

		/// <summary>Switches the network and sends the connectivity-change broadcast.</summary>
		public static void SetNetwork(bool on)
		{
			NetworkOn = on;
			SendBroadcast(new Intent(Android.Net.ConnectivityManager.ConnectivityAction));
		}

		internal static bool SetFocus(View view)
		{
			_focus = view;
			return true;
		}

		internal static View Focus(Activity activity)
		{
			for (var v = _focus; v != null; v = v.Parent)
				if (v == activity.Content)
					return _focus;
			return null;
		}
	}
}
