/*
 * Declares asynchronous create, save and by-user-id lookup of Settings, each returning a Settings
 * result.
 */
using System.Threading.Tasks;
using IxvoNix.Core.Models;

namespace IxvoNix.Core.Interfaces
{
    public interface ISettingsService
    {
        Task<Settings> CreateSettingsAsync(Settings settings);
        Task<Settings> SaveSettingsAsync(Settings settings);
        Task<Settings> GetSettingsAsync(string userId);
    }
}
