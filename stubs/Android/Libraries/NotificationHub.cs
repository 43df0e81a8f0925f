// Stand-in for Azure Notification Hubs (Xamarin.Azure.NotificationHubs.Android: WindowsAzure.Messaging),
// a server that can't be had: the hubs' registrations are kept on the phone for the device to print.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace WindowsAzure.Messaging
{
	public class NotificationHub : Java.Lang.Object
	{
		/// <summary>Host hook: the registrations of every hub (for printing; lock it, the app registers from other threads).</summary>
		public static IList<Registration> Registrations { get; } = new List<Registration>();

		readonly string notificationHubPath;

		public NotificationHub(string notificationHubPath, string connectionString, Context context)
		{
			this.notificationHubPath = notificationHubPath;
		}

		/// <summary>The native registration of this push handle on the hub, with these tags, replaces the one it had.</summary>
		public Registration Register(string pnsHandle, params string[] tags)
		{
			lock (Registrations)
			{
				Remove(pnsHandle);
				var registration = new Registration(notificationHubPath, pnsHandle, tags.ToList());
				Registrations.Add(registration);
				return registration;
			}
		}

		public void UnregisterAll(string pnsHandle) => Remove(pnsHandle);

		void Remove(string pnsHandle)
		{
			if (string.IsNullOrWhiteSpace(pnsHandle))
				throw new ArgumentException("pnsHandle");
			lock (Registrations)
				foreach (Registration registration in Registrations.Where(r => r.NotificationHubPath == notificationHubPath && r.PNSHandle == pnsHandle).ToList())
					Registrations.Remove(registration);
		}
	}

	public class Registration : Java.Lang.Object
	{
		internal Registration(string notificationHubPath, string pnsHandle, IList<string> tags)
		{
			NotificationHubPath = notificationHubPath;
			PNSHandle = pnsHandle;
			Tags = tags;
		}

		public string NotificationHubPath { get; }
		public string PNSHandle { get; }
		public IList<string> Tags { get; }

		public override string ToString() => NotificationHubPath + " " + PNSHandle + " [" + string.Join(", ", Tags) + "]";
	}
}
