/*
 * Gets the device's position and turns positions into address text through the cross-platform
 * geolocator plugin. Both address methods use only the first address the plugin returns. They give
 * a fixed placeholder text when there is none and an empty string if the lookup throws.
 * GetCurrentLocation prefers the cached position and returns null when no position can be found.
 */
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using IxvoNix.Core.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IxvoNix.Core.Services
{
    public class LocationService : ILocationService
    {
        public LocationService()
        {

        }

        public async Task<string> GetAddressForPositionAsync(Position position)
        {
            try
            {
                // FirstOrDefault gives null on an empty result, which selects the placeholder
                // branch below.
                var address = (await CrossGeolocator.Current.GetAddressesForPositionAsync(position)).FirstOrDefault();
                if (address == null)
                {
                    return "No address available";
                }

                return BuildAddressString(address);
            }
            catch (Exception e)
            {
                var message = e.Message;
            }

            return "";
        }

        public async Task<string> GetSimpleAddressAsync(Position position)
        {
            try
            {
                var address = (await CrossGeolocator.Current.GetAddressesForPositionAsync(position)).FirstOrDefault();
                if (address == null)
                {
                    return "No address available";
                }

                // The simple form returns only the address's FeatureName.
                return address.FeatureName;
            }
            catch (Exception e)
            {
                var message = e.Message;
            }

            return "";
        }

        /// <summary>
        /// Joins whichever parts are not null. Street "Main St", number "12" and postcode "1000"
        /// give "Main St 12, 1000". With no street the result starts with a space, e.g. " 12,
        /// 1000".
        /// </summary>
        private string BuildAddressString(Address address)
        {
            var result = "";

            if (address.Thoroughfare != null)
            {
                result += address.Thoroughfare;
            }

            if (address.SubThoroughfare != null)
            {
                result += " " + address.SubThoroughfare;
            }

            if (address.PostalCode != null)
            {
                result += ", " + address.PostalCode;
            }

            return result;
        }

        public async Task<Position> GetCurrentLocation()
        {
            Position position = null;

            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;

                // A cached fix is returned at once, before availability is checked and without
                // waiting for a fresh reading.
                position = await locator.GetLastKnownLocationAsync();
                if (position != null)
                {
                    return position;
                }

                if (!locator.IsGeolocationAvailable || !locator.IsGeolocationEnabled)
                {
                    return null;
                }

                // A fresh fix waits up to 30 seconds, with no cancellation token and with heading
                // included. If this throws, position is still null, so null is returned.
                position = await locator.GetPositionAsync(TimeSpan.FromSeconds(30), null, true);
            }
            catch (Exception e)
            {
                var message = e.Message;
            }

            return position;
        }
    }
}
