// Stand-in for Android.Content.Context / ContextWrapper of Mono.Android: system services, resources,
// permissions, starting activities and registering receivers go through the phone's host (Android.Host).
using System;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string NotificationService = "notification";
		public const string AlarmService = "alarm";
		public const string InputMethodService = "input_method";
		public const string ConnectivityService = "connectivity";

		protected Context() { }
		protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

		public virtual Context ApplicationContext => Host.Application;

		public virtual void StartActivity(Intent intent) => Host.StartActivity(this, intent, -1);

		public string GetString(int resId, params object[] formatArgs) => Host.Res.GetString(resId, formatArgs);
		public string GetText(int resId) => Host.Res.GetString(resId);

		public virtual object GetSystemService(string name) => Host.GetSystemService(name);
		public int GetColor(int id) => Host.Res.GetColor(id);
		/// <summary>
		/// Always returns null here; Android returns the current sticky broadcast matching the
		/// filter, if there is one.
		/// </summary>
		public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { Host.RegisterReceiver(receiver, filter); return null; }
		public Android.Content.PM.Permission CheckSelfPermission(string permission) => Host.CheckPermission(permission);
		public ContentResolver ContentResolver { get; } = new ContentResolver();
	}

	public class ContentResolver : Java.Lang.Object { }

	public class ContextWrapper : Context
	{
		public ContextWrapper() { }
		public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
	}
}
