using System;
using Android.Gms.Maps.Model;

namespace IxvoNix.Android
{
    /// <summary>
    /// Carries the coordinates of a place picked in the toolbar search.
    /// </summary>
    public class LocationEventArgs : EventArgs
    {
        public LatLng Coordinates { get; set; }

        public LocationEventArgs(LatLng coordinates)
        {
            Coordinates = coordinates;
        }
    }
}
