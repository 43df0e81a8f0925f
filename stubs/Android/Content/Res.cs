// Stand-in for Android.Content.Res (Resources, ColorStateList) and Android.Content.PM (Permission)
// of Mono.Android.
using System;
using Android.Graphics;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		public class NotFoundException : Exception
		{
			public NotFoundException(string message) : base(message) { }
		}
	}

	public class ColorStateList : Java.Lang.Object
	{
		internal Color Color;

		public static ColorStateList ValueOf(Color color) => new ColorStateList { Color = color };

		/// <summary>
		/// Gives #rrggbb without alpha, unlike Android's ColorStateList{...} text.
		/// </summary>
		public override string ToString() => Color.ToString();
	}
}

namespace Android.Content.PM
{
	public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Content
{
	public class IntentFilter : Java.Lang.Object
	{
		public IntentFilter(string action) { Actions = new[] { action }; }

		internal string[] Actions { get; }
	}
}
