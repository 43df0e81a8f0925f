/*
 * Async contract to send a Message and report the outcome as a bool.
 */
using IxvoNix.Core.Models;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface IMessageService
    {
        Task<bool> SendMessage(Message message);
    }
}
