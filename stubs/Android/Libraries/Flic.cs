// Stand-in for the Flic button library (fliclib-android binding: IO.Flic.Lib) and the Flic app it
// talks to: the phone has one Flic button. A grab hands it to the app (the result comes back to the
// activity as request 52875), and once the app listens for its broadcasts its presses reach the
// app's FlicBroadcastReceiver.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Host = Android.Host;

namespace IO.Flic.Lib
{
	public interface IFlicManagerInitializedCallback : IJavaObject
	{
		void OnInitialized(FlicManager manager);
	}

	public class FlicAppNotInstalledException : Exception
	{
	}

	public class FlicManager : Java.Lang.Object
	{
		const int GrabButtonRequestCode = 52875;
		const string EventAction = "io.flic.FLICLIB_EVENT";
		// The phone's one Flic button, which the Flic app hands over at a grab.
		const string PhoneButtonId = "80:e4:da:70:12:34";
		// Flags of RegisterListenForBroadcast: 1 = up or down events.
		const int UpOrDownFlag = 1;

		static readonly FlicManager instance = new FlicManager();

		public static void SetAppCredentials(string appId, string appSecret, string appName) { }

		public static void GetInstance(Context context, IFlicManagerInitializedCallback callback) => callback.OnInitialized(instance);

		public IList<FlicButton> KnownButtons { get; } = new List<FlicButton>();

		/// <summary>The Flic app lets the user pick the button; its answer reaches the activity's OnActivityResult.</summary>
		public void InitiateGrabButton(Activity activity)
		{
			var data = new Intent();
			data.PutExtra("button", PhoneButtonId);
			Host.Loop.Post(() => activity.PerformActivityResult(GrabButtonRequestCode, Result.Ok, data));
		}

		public FlicButton CompleteGrabButton(int requestCode, int resultCode, Intent data)
		{
			if (requestCode != GrabButtonRequestCode || resultCode != (int)Result.Ok || data?.GetStringExtra("button") == null)
				return null;
			string id = data.GetStringExtra("button");
			FlicButton button = KnownButtons.FirstOrDefault(b => b.ButtonId == id);
			if (button == null)
				KnownButtons.Add(button = new FlicButton(id));
			return button;
		}

		/// <summary>
		/// Host hook: the phone's Flic button goes down (true) or up (false). The event is broadcast
		/// (to the app's FlicBroadcastReceiver) when the app has the button and listens for up/down
		/// events; false when nothing was sent.
		/// </summary>
		public static bool ButtonUpOrDown(bool isDown)
		{
			FlicButton button = Known(PhoneButtonId);
			if (button == null || (button.BroadcastFlags & UpOrDownFlag) == 0)
				return false;
			var intent = new Intent(EventAction);
			intent.PutExtra("button", button.ButtonId);
			intent.PutExtra("isDown", isDown);
			Host.SendBroadcast(intent);
			return true;
		}

		internal static FlicButton Known(string id) => instance.KnownButtons.FirstOrDefault(b => b.ButtonId == id);

		/// <summary>Host hook: a new install of the app, which has grabbed no button yet.</summary>
		public static void Install() => instance.KnownButtons.Clear();
	}

	public class FlicButton : Java.Lang.Object
	{
		internal FlicButton(string buttonId)
		{
			ButtonId = buttonId;
		}

		internal string ButtonId { get; }
		internal int BroadcastFlags;

		public void RegisterListenForBroadcast(int flags) => BroadcastFlags = flags;
	}

	public abstract class FlicBroadcastReceiver : BroadcastReceiver
	{
		protected abstract void OnRequestAppCredentials(Context p0);

		public virtual void OnButtonUpOrDown(Context p0, FlicButton p1, bool p2, int timeDiff, bool isUp, bool isDown) { }

		public virtual void OnButtonRemoved(Context p0, FlicButton p1) { }

		public override void OnReceive(Context context, Intent intent)
		{
			OnRequestAppCredentials(context);
			FlicButton button = FlicManager.Known(intent.GetStringExtra("button"));
			if (button == null)
				return;
			bool isDown = intent.GetBooleanExtra("isDown", false);
			// Not queued (sent as it happened), so no time difference.
			OnButtonUpOrDown(context, button, false, 0, !isDown, isDown);
		}
	}
}
