/*
 * Async contract to fetch a device by id or by user id, and register a device.
 */
using IxvoNix.Core.Models;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IDeviceService
    {
        Task<Device> GetDevice(int id);
        Task<Device> GetDeviceForUserAsync(string userId);
        Task<Device> CreateDevice(Device device);
    }
}
