using System;
using AltBeaconOrg.BoundBeacon;


namespace IxvoNix.Android.Beacon
{
    /// <summary>
    /// Bridges AltBeacon's Java monitor callbacks to .NET events, beside RangeNotifier.
    /// </summary>
    public class MonitorNotifier : Java.Lang.Object, IMonitorNotifier
    {
        #region Implementation IMonitorNotifier
        public event EventHandler<MonitorEventArgs> DetermineStateForRegionComplete;
        public event EventHandler<MonitorEventArgs> EnterRegionComplete;
        public event EventHandler<MonitorEventArgs> ExitRegionComplete;

        public void DidDetermineStateForRegion(int state, Region region)
        {
            DetermineStateForRegionComplete?.Invoke(this, new MonitorEventArgs { Region = region, State = state });
        }

        public void DidEnterRegion(Region region)
        {
            EnterRegionComplete?.Invoke(this, new MonitorEventArgs { Region = region });
        }

        public void DidExitRegion(Region region)
        {
            ExitRegionComplete?.Invoke(this, new MonitorEventArgs { Region = region });
        }
        #endregion
    }
}
