// Stand-in for the callback interfaces of the AltBeacon library binding (IBeaconConsumer,
// IRangeNotifier, IMonitorNotifier): what the app implements and BeaconManager calls.
using System.Collections.Generic;
using Android.Runtime;

namespace AltBeaconOrg.BoundBeacon
{
	public interface IBeaconConsumer : IJavaObject
	{
		void OnBeaconServiceConnect();
	}

	public interface IRangeNotifier : IJavaObject
	{
		void DidRangeBeaconsInRegion(ICollection<Beacon> beacons, Region region);
	}

	public interface IMonitorNotifier : IJavaObject
	{
		void DidEnterRegion(Region region);
		void DidExitRegion(Region region);
		void DidDetermineStateForRegion(int state, Region region);
	}
}
