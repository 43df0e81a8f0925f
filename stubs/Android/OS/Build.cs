// Stand-in for Android.OS.Build, Android.Manifest and Android.Provider.Settings of Mono.Android.
namespace Android.OS
{
	public enum BuildVersionCodes { O = 26, P = 28 }

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// Fixed at P here; on a device it reports the running release.
			/// </summary>
			public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
			public static string Release => "9";
		}
	}
}

namespace Android
{
	public static class Manifest
	{
		public static class Permission
		{
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
			public const string Bluetooth = "android.permission.BLUETOOTH";
			public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
			public const string Internet = "android.permission.INTERNET";
			public const string Vibrate = "android.permission.VIBRATE";
		}
	}
}

namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			/// <summary>The device's id, made once per data folder (as Android makes it once per install).</summary>
			public static string GetString(Android.Content.ContentResolver resolver, string name)
			{
				// Any name and resolver give this file's id here; Android answers for the named
				// setting.
				var file = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), ".android_id");
				if (!System.IO.File.Exists(file))
					System.IO.File.WriteAllText(file, System.Guid.NewGuid().ToString("N").Substring(0, 16));
				return System.IO.File.ReadAllText(file);
			}
		}
	}
}
