// Stand-in for AltBeaconOrg.BoundBeacon.Powersave.BackgroundPowerSaver of the AltBeacon library
// binding. It switches the scans to background mode when no activity is shown; the host's scans
// have no modes, so it has nothing to do.
using Android.Content;

namespace AltBeaconOrg.BoundBeacon.Powersave
{
	public class BackgroundPowerSaver : Java.Lang.Object
	{
		public BackgroundPowerSaver(Context context)
		{
		}
	}
}
