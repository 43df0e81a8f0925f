// Stand-in for Android.App's notifications, PendingIntent and AlarmManager of Mono.Android: what the
// app posts or sets is kept by the phone's host for the device to print (and to fire, for alarms).
using System;
using System.Linq;
using Android.Content;

namespace Android.App
{
	[Flags]
	public enum NotificationFlags { ShowLights = 1, OngoingEvent = 2, Insistent = 4, OnlyAlertOnce = 8, AutoCancel = 16, NoClear = 32 }
	public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }
	public enum NotificationPriority { Min = -2, Low = -1, Default = 0, High = 1, Max = 2 }

	public class Notification : Java.Lang.Object
	{
		public string Title { get; internal set; }
		public string Text { get; internal set; }
		public PendingIntent ContentIntent { get; internal set; }
		public NotificationFlags Flags { get; set; }
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; }

		public string Id { get; }
		public string Description { get; set; }

		public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { }
		public void EnableVibration(bool vibration) { }
		public void SetVibrationPattern(long[] pattern) { }
	}

	public class NotificationManager : Java.Lang.Object
	{
		public static NotificationManager FromContext(Context context) => (NotificationManager)context.GetSystemService(Context.NotificationService);

		public void CreateNotificationChannel(NotificationChannel channel) { }

		public void Notify(int id, Notification notification)
		{
			lock (Host.Notifications)
				Host.Notifications[id] = notification;
		}

		public void Cancel(int id)
		{
			lock (Host.Notifications)
				Host.Notifications.Remove(id);
		}
	}

	[Flags]
	public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000, Immutable = 0x04000000 }

	public sealed class PendingIntent : Java.Lang.Object
	{
		enum Kind { Activity, Broadcast, Service }

		readonly Kind _kind;
		readonly int _requestCode;

		PendingIntent(Kind kind, int requestCode, Intent intent) { _kind = kind; _requestCode = requestCode; Intent = intent; }

		internal Intent Intent { get; }

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Activity, requestCode, intent);
		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Broadcast, requestCode, intent);
		public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Service, requestCode, intent);

		/// <summary>As Android: the same kind, request code and intent (action, data, class); extras do not count.</summary>
		internal bool Matches(PendingIntent other) => other._kind == _kind && other._requestCode == _requestCode
			&& other.Intent.Component == Intent.Component && other.Intent.Action == Intent.Action && other.Intent.Data?.ToString() == Intent.Data?.ToString();

		public void Send()
		{
			switch (_kind)
			{
				case Kind.Activity: Host.StartActivity(Host.Application, Intent, -1); break;
				case Kind.Broadcast: Host.SendBroadcast(Intent); break;
				default: Host.StartService(Intent); break;
			}
		}
	}

	public enum AlarmType { ElapsedRealtime = 3, ElapsedRealtimeWakeup = 2, Rtc = 1, RtcWakeup = 0 }

	public class AlarmManager : Java.Lang.Object
	{
		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => SetExact(type, triggerAtMillis, operation);

		public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			lock (Host.Alarms)
			{
				Host.Alarms.RemoveAll(a => a.Operation.Matches(operation));
				Host.Alarms.Add((triggerAtMillis, operation));
			}
		}

		public void Cancel(PendingIntent operation)
		{
			lock (Host.Alarms)
				Host.Alarms.RemoveAll(a => a.Operation.Matches(operation));
		}
	}
}
