// Stands in for Plugin.Geolocator: the phone's GPS. Position is the fix the device sets (null:
// no fix yet); addresses come from a small table of made-up streets, nearest entry first.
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
            new Address { Thoroughfare = "Mill Lane", SubThoroughfare = "4", PostalCode = "4020", FeatureName = "Mill Lane 4", Latitude = 48.3069, Longitude = 14.2858 },
            new Address { Thoroughfare = "Harbour Road", SubThoroughfare = "17", PostalCode = "4020", FeatureName = "Harbour Road 17", Latitude = 48.3105, Longitude = 14.2990 },
            new Address { Thoroughfare = "Station Square", SubThoroughfare = "1", PostalCode = "4030", FeatureName = "Station Square 1", Latitude = 48.2905, Longitude = 14.2913 },
            new Address { Thoroughfare = "Orchard Street", SubThoroughfare = "23", PostalCode = "4040", FeatureName = "Orchard Street 23", Latitude = 48.3201, Longitude = 14.2735 }
        };

        public Position Position { get; set; }
        public double DesiredAccuracy { get; set; }
        public bool IsGeolocationAvailable => true;
        public bool IsGeolocationEnabled => true;

        public Task<Position> GetLastKnownLocationAsync()
        {
            return Task.FromResult(Position);
        }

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
