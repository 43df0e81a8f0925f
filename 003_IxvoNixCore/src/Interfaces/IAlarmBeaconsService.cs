/*
 * Async contract to find a beacon by its three identifiers, and to create or update beacons.
 */
using IxvoNix.Core.Models;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IAlarmBeaconsService
    {
        Task<Beacon> GetUniqueAsync(string id1, int id2, int id3);
        Task<Beacon> CreateAsync(Beacon beacon);
        Task<Beacon> UpdateAsync(Beacon beacon);
    }
}
