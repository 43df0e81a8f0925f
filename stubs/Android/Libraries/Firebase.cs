// Stand-in for Firebase Cloud Messaging (Xamarin.Firebase.Messaging: Firebase.Messaging) and the
// instance id (Xamarin.Firebase.Iid: Firebase.Iid): the host delivers push messages and new tokens
// to the app's services, as the system does.
using System.Collections.Generic;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.Libraries;

namespace Firebase.Messaging
{
	public class FirebaseMessagingService : Service
	{
		static FirebaseMessagingService running;
		static Context runningFor;

		public virtual void OnMessageReceived(RemoteMessage message) { }

		/// <summary>
		/// Host hook: a push message with these data entries reaches the app's service, which is
		/// created once for each run of the app and kept, as the system keeps a running service.
		/// </summary>
		public static void Deliver(IDictionary<string, string> data)
		{
			if (running == null || runningFor != Android.Host.Application)
			{
				runningFor = Android.Host.Application;
				running = (FirebaseMessagingService)System.Activator.CreateInstance(AppComponents.Find(typeof(FirebaseMessagingService)));
				running.OnCreate();
			}
			running.OnMessageReceived(new RemoteMessage(data));
		}
	}

	public class RemoteMessage : Java.Lang.Object
	{
		readonly Notification notification;

		internal RemoteMessage(IDictionary<string, string> data)
		{
			Data = new Dictionary<string, string>(data);
			if (data.TryGetValue("notification", out string json))
				notification = Notification.Parse(json);
		}

		public IDictionary<string, string> Data { get; }

		public Notification GetNotification() => notification;

		public class Notification : Java.Lang.Object
		{
			public string Body { get; private set; }

			/// <summary>The body (or message) of the payload's JSON object; null when it is no JSON object.</summary>
			internal static Notification Parse(string json)
			{
				try
				{
					using (JsonDocument document = JsonDocument.Parse(json))
					{
						if (document.RootElement.ValueKind != JsonValueKind.Object)
							return null;
						var notification = new Notification();
						foreach (JsonProperty property in document.RootElement.EnumerateObject())
						{
							string name = property.Name.ToLowerInvariant();
							if (name == "body" || (name == "message" && notification.Body == null))
								notification.Body = property.Value.ToString();
						}
						return notification;
					}
				}
				catch (JsonException)
				{
					return null;
				}
			}
		}
	}
}

namespace Firebase.Iid
{
	public class FirebaseInstanceId : Java.Lang.Object
	{
		public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

		public string Token { get; private set; }

		/// <summary>Host hook: the phone gets a new push token, and the app's service hears of it.</summary>
		public static void NewToken(string token)
		{
			Instance.Token = token;
			var service = (FirebaseInstanceIdService)System.Activator.CreateInstance(AppComponents.Find(typeof(FirebaseInstanceIdService)));
			service.OnCreate();
			service.OnTokenRefresh();
		}
	}

	public class FirebaseInstanceIdService : Service
	{
		public virtual void OnTokenRefresh() { }
	}
}
