/*
 * Turns AltBeacon's Java ranging callback into a .NET event, passing each scan's beacons and
 * region unchanged to DidRangeBeaconsInRegionComplete subscribers.
 */
using System;
using System.Collections.Generic;
using AltBeaconOrg.BoundBeacon;


namespace IxvoNix.Android.Beacon
{
    public class RangeNotifier : Java.Lang.Object, IRangeNotifier
    {
        #region Implementation IRangeNotifier
        public event EventHandler<RangeEventArgs> DidRangeBeaconsInRegionComplete;
        public void DidRangeBeaconsInRegion(ICollection<AltBeaconOrg.BoundBeacon.Beacon> beacons, Region region)
        {
            OnDidRangeBeaconsInRegion(beacons, region);
        }
        #endregion

        private void OnDidRangeBeaconsInRegion(ICollection<AltBeaconOrg.BoundBeacon.Beacon> beacons, Region region)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null handler to invoke; with no subscribers the result is dropped.
            var handler = DidRangeBeaconsInRegionComplete;
            if (handler != null)
            {
                handler(this, new RangeEventArgs { Region = region, Beacons = beacons });
            }
        }
    }
}
