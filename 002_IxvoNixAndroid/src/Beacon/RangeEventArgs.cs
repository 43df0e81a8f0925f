/*
 * Event data for one ranging result: the region scanned and the beacons found in it, which may be
 * none.
 */
using System;
using System.Collections.Generic;
using AltBeaconOrg.BoundBeacon;


namespace IxvoNix.Android.Beacon
{
    public class RangeEventArgs : EventArgs
    {
        #region Properties
        public Region Region { get; set; }
        public ICollection<AltBeaconOrg.BoundBeacon.Beacon> Beacons { get; set; }
        #endregion
    }
}
