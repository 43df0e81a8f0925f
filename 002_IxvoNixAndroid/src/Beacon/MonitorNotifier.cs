using AltBeaconOrg.BoundBeacon;


namespace IxvoNix.Android.Beacon
{
    /// <summary>
    /// Takes AltBeacon's Java monitor callbacks, beside RangeNotifier; nothing acts on region
    /// entry or exit.
    /// </summary>
    public class MonitorNotifier : Java.Lang.Object, IMonitorNotifier
    {
        #region Implementation IMonitorNotifier
        public void DidDetermineStateForRegion(int state, Region region)
        {
        }

        public void DidEnterRegion(Region region)
        {
        }

        public void DidExitRegion(Region region)
        {
        }
        #endregion
    }
}
