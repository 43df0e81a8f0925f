/*
 * Creates and reads device records through HttpClientHelper, looked up either by device id or by
 * the id of the owning user.
 */
using Newtonsoft.Json;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using IxvoNix.Core.Helpers;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace IxvoNix.Core.Services
{
    public class DeviceService : IDeviceService
    {
        public DeviceService()
        {

        }

        public async Task<Device> CreateDevice(Device device)
        {
            return await HttpClientHelper.PostAsync<Device>("devices", device);
        }

        public async Task<Device> GetDevice(int id)
        {
            return await HttpClientHelper.GetAsync<Device>($"devices/{id}");
        }

        public async Task<Device> GetDeviceForUserAsync(string userId)
        {
            // Here a user id maps to a single Device, not to a list.
            return await HttpClientHelper.GetAsync<Device>($"devices/user/{userId}");
        }
    }
}
