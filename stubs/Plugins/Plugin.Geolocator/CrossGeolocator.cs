// Stands in for Plugin.Geolocator: the phone's GPS. Position is the fix the device sets (null:
// no fix yet); addresses come from a small table of made-up streets, the same places as the
// backend seed's, nearest entry first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        public static Geolocator Current { get; } = new Geolocator();
    }

    public class Geolocator
    {
        private static readonly Address[] Addresses =
        {
            new Address { Thoroughfare = "Hauptstrasse", SubThoroughfare = "12", PostalCode = "4020", FeatureName = "Hauptstrasse 12, Brookfield", Latitude = 48.3051, Longitude = 14.2862 },
            new Address { Thoroughfare = "Hauptbahnhof", PostalCode = "4020", FeatureName = "Hauptbahnhof, Brookfield", Latitude = 48.2904, Longitude = 14.2913 },
            new Address { Thoroughfare = "Marktplatz", SubThoroughfare = "3", PostalCode = "4020", FeatureName = "Marktplatz 3, Brookfield", Latitude = 48.3069, Longitude = 14.2851 },
            new Address { Thoroughfare = "Am Hauptplatz", SubThoroughfare = "7", PostalCode = "4040", FeatureName = "Am Hauptplatz 7, Millbrook", Latitude = 48.3180, Longitude = 14.2735 },
            new Address { Thoroughfare = "Lindenweg", SubThoroughfare = "5", PostalCode = "4040", FeatureName = "Lindenweg 5, Millbrook", Latitude = 48.3125, Longitude = 14.2790 }
        };

        public Position Position { get; set; }
        public double DesiredAccuracy { get; set; }
        /// <summary>
        /// Fixed true here; the real plugin reports the device's state.
        /// </summary>
        public bool IsGeolocationAvailable => true;
        public bool IsGeolocationEnabled => true;

        public Task<Position> GetLastKnownLocationAsync()
        {
            return Task.FromResult(Position);
        }

        /// <summary>
        /// Timeout, token and heading are ignored and the set fix returns at once; the real plugin
        /// asks the device for a new one.
        /// </summary>
        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            return Task.FromResult(Position);
        }

        public Task<IEnumerable<Address>> GetAddressesForPositionAsync(Position position, string mapKey = null)
        {
            IEnumerable<Address> nearest = Addresses
                .OrderBy(a => Math.Pow(a.Latitude - position.Latitude, 2) + Math.Pow(a.Longitude - position.Longitude, 2))
                .Take(1)
                .ToList();
            return Task.FromResult(nearest);
        }
    }
}
