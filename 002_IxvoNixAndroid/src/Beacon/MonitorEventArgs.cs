/*
 * Event data pairing a monitored beacon region with an integer state value.
 */
using System;
using AltBeaconOrg.BoundBeacon;


namespace IxvoNix.Android.Beacon
{
    public class MonitorEventArgs : EventArgs
    {
        #region Properties
        public Region Region { get; set; }
        public int State { get; set; }
        #endregion
    }
}
