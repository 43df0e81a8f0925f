/*
 * Async contract to read configuration entries by numeric id, by one string key, or as a list for
 * several keys.
 */
using IxvoNix.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IConfigurationService
    {
        Task<Configuration> GetConfigurationAsync(int id);
        Task<Configuration> GetConfigurationAsync(string key);
        Task<List<Configuration>> GetConfigurationsAsync(IEnumerable<string> keys);
    }
}
