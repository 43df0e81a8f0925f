/*
 * Async contract to get the device's current position and an address for a position.
 */
using Plugin.Geolocator.Abstractions;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface ILocationService
    {
        Task<Position> GetCurrentLocation();
        Task<string> GetAddressForPositionAsync(Position position);
    }
}
