// Stand-in for Android.Content.Context / ContextWrapper of Mono.Android: services, resources and
// starting activities, services and broadcasts go through the phone's host (Android.Host.Host).
using System;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string NotificationService = "notification";
		public const string AlarmService = "alarm";
		public const string InputMethodService = "input_method";
		public const string ConnectivityService = "connectivity";
		public const string LocationService = "location";
		public const string VibratorService = "vibrator";
		public const string LayoutInflaterService = "layout_inflater";

		protected Context() { }
		protected Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

		public virtual Context ApplicationContext => Host.Application;
		public Res.Resources Resources => Res.Resources.Instance;
		public string PackageName => Host.Res.PackageName;

		public virtual void StartActivity(Intent intent) => Host.StartActivity(this, intent, -1);
		public void StartActivity(Type type) => StartActivity(new Intent(this, type));
		public virtual ComponentName StartService(Intent service) { Host.StartService(service); return null; }
		public virtual void SendBroadcast(Intent intent) => Host.SendBroadcast(intent);

		public string GetString(int resId) => Host.Res.GetString(resId);
		public string GetString(int resId, params object[] formatArgs) => Host.Res.GetString(resId, formatArgs);
		public string GetText(int resId) => Host.Res.GetString(resId);

		public virtual object GetSystemService(string name) => Host.GetSystemService(name);
		public int GetColor(int id) => Host.Res.GetColor(id);
		public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) { Host.RegisterReceiver(receiver, filter); return null; }
		public void UnregisterReceiver(BroadcastReceiver receiver) => Host.UnregisterReceiver(receiver);
		public Android.Content.PM.Permission CheckSelfPermission(string permission) => Host.CheckPermission(permission);
		public ContentResolver ContentResolver { get; } = new ContentResolver();
	}

	public class ContentResolver : Java.Lang.Object { }

	public class ContextWrapper : Context
	{
		public ContextWrapper() { }
		public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
	}

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(Context context, Type type) { Type = type; }
		public Type Type { get; }
	}
}
