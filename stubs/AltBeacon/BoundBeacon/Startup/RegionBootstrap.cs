// Stand-in for AltBeaconOrg.BoundBeacon.Startup.RegionBootstrap and IBootstrapNotifier of the
// AltBeacon library binding: monitors a region for the application, which hears of entering and
// leaving it.
namespace AltBeaconOrg.BoundBeacon.Startup
{
	public interface IBootstrapNotifier : IMonitorNotifier
	{
	}

	public class RegionBootstrap : Java.Lang.Object
	{
		public RegionBootstrap(IBootstrapNotifier application, Region region)
		{
			BeaconManager beaconManager = BeaconManager.GetInstanceForApplication(application as Android.Content.Context);
			beaconManager.AddMonitorNotifier(application);
			beaconManager.StartMonitoringBeaconsInRegion(region);
		}
	}
}
