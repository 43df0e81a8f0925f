/*
 * Event data carrying the SharedBeacon that is now reported as the closest beacon.
 */
using IxvoNix.Core.Models;

namespace IxvoNix.Core.EventArg
{
    public class ClosestBeaconChangedEventArgs : System.EventArgs
    {
        public SharedBeacon Beacon { get; set; }
        public ClosestBeaconChangedEventArgs(SharedBeacon beacon)
        {
            Beacon = beacon;
        }
    }
}
