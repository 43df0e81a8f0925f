// Stand-in for Google Play services' base (Xamarin.GooglePlayServices.Base: Android.Gms.Common):
// the availability check. The phone has Play services, so the check answers Success.
using Android.Content;

namespace Android.Gms.Common
{
	public class ConnectionResult : Java.Lang.Object
	{
		public const int Success = 0;
	}

	public class GoogleApiAvailability : Java.Lang.Object
	{
		public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

		public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

		// Missing, out of date, disabled and invalid (1, 2, 3, 9) are the errors a user can resolve.
		public bool IsUserResolvableError(int errorCode) => errorCode is 1 or 2 or 3 or 9;

		public string GetErrorString(int errorCode) => errorCode switch
		{
			0 => "SUCCESS",
			1 => "SERVICE_MISSING",
			2 => "SERVICE_VERSION_UPDATE_REQUIRED",
			3 => "SERVICE_DISABLED",
			9 => "SERVICE_INVALID",
			_ => "UNKNOWN_ERROR_CODE(" + errorCode + ")",
		};
	}
}
