/*
 * Declares asynchronous trigger operations keyed by work week id, each returning a bool result.
 */
using IxvoNix.Core.ViewModels;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface ITriggersService
    {
        Task<bool> CreateAsync(int workWeekId, CreateTriggerViewModel triggerVM);
        Task<bool> DeleteAsync(int workWeekId);
        Task<bool> RescheduleAsync(int workWeekId);
    }
}
