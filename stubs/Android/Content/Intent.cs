// Stand-in for Android.Content.Intent and ActivityFlags of Mono.Android.
using System;
using Android.OS;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		NewTask = 0x10000000,
		ClearTask = 0x00008000,
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionDial = "android.intent.action.DIAL";
		public const string ActionSendto = "android.intent.action.SENDTO";

		readonly Bundle _extras = new Bundle();

		public Intent() { }
		public Intent(Context packageContext, Type type) { Component = type; }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

		public Type Component { get; set; }
		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public ActivityFlags Flags { get; set; }

		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

		// As on Android, Extras is a copy: changing it leaves the intent's extras as they are.
		public Bundle Extras => _extras.IsEmpty ? null : new Bundle(_extras);

		public Intent PutExtra(string name, object value) { _extras.Put(name, value); return this; }
		public void RemoveExtra(string name) => _extras.Remove(name);
		public string GetStringExtra(string name) => _extras.GetString(name);
		public int GetIntExtra(string name, int defaultValue) => _extras.GetInt(name, defaultValue);
		public double GetDoubleExtra(string name, double defaultValue) => _extras.Get(name) is double d ? d : defaultValue;
		public bool GetBooleanExtra(string name, bool defaultValue) => _extras.GetBoolean(name, defaultValue);
		public object GetParcelableExtra(string name) => _extras.Get(name);

		/// <summary>
		/// Unlike Android's "Intent { act=... }" text, this gives the action or class name, then
		/// the data and each extra as key=value.
		/// </summary>
		public override string ToString()
		{
			var s = Action ?? Component?.Name;
			if (Data != null)
				s += " " + Data;
			foreach (var key in _extras.KeySet())
				s += " " + key + "=" + _extras.Get(key);
			return s;
		}
	}
}
