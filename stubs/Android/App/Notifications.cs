// Stand-in for Android.App's notifications, PendingIntent and AlarmManager of Mono.Android: what the
// app posts or sets is kept by the phone's host for the device to print (and to fire, for alarms).
using System;
using Android.Content;

namespace Android.App
{
	[Flags]
	public enum NotificationFlags { OngoingEvent = 2, NoClear = 32 }
	public enum NotificationImportance { Default = 3, High = 4 }
	public enum NotificationPriority { High = 1 }

	public class Notification : Java.Lang.Object
	{
		public string Title { get; internal set; }
		public string Text { get; internal set; }
		public NotificationFlags Flags { get; set; }
	}

	public class NotificationChannel : Java.Lang.Object
	{
		public NotificationChannel(string id, string name, NotificationImportance importance) { }

		public string Description { get; set; }

		public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) { }
		public void SetVibrationPattern(long[] pattern) { }
	}

	public class NotificationManager : Java.Lang.Object
	{
		public static NotificationManager FromContext(Context context) => (NotificationManager)context.GetSystemService(Context.NotificationService);

		/// <summary>
		/// Does nothing in this stub; on Android it registers the channel with the system.
		/// </summary>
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
	public enum PendingIntentFlags { OneShot = 0x40000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000 }

	public sealed class PendingIntent : Java.Lang.Object
	{
		enum Kind { Activity, Broadcast }

		readonly Kind _kind;
		readonly int _requestCode;

		PendingIntent(Kind kind, int requestCode, Intent intent) { _kind = kind; _requestCode = requestCode; Intent = intent; }

		internal Intent Intent { get; }

		/// <summary>
		/// Flags and context are ignored in this stub, and each call gives a new PendingIntent,
		/// whereas Android reuses, updates or cancels a matching one as UpdateCurrent,
		/// CancelCurrent and OneShot say.
		/// </summary>
		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Activity, requestCode, intent);
		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(Kind.Broadcast, requestCode, intent);

		/// <summary>As Android: the same kind, request code and intent (action, data, class); extras do not count.</summary>
		internal bool Matches(PendingIntent other) => other._kind == _kind && other._requestCode == _requestCode
			&& other.Intent.Component == Intent.Component && other.Intent.Action == Intent.Action && other.Intent.Data?.ToString() == Intent.Data?.ToString();

		public void Send()
		{
			if (_kind == Kind.Activity)
				Host.StartActivity(Host.Application, Intent, -1);
			else
				Host.SendBroadcast(Intent);
		}
	}

	public enum AlarmType { RtcWakeup = 0 }

	public class AlarmManager : Java.Lang.Object
	{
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
