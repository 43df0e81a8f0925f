// Stand-in for Android.Content.BroadcastReceiver of Mono.Android.
using System;
using Android.Runtime;

namespace Android.Content
{
	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver() { }
		protected BroadcastReceiver(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

		public abstract void OnReceive(Context context, Intent intent);
	}
}
