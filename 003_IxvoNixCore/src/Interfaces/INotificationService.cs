/*
 * Async contract to send a push Notification with a bool outcome, or send an Sms.
 */
using IxvoNix.Core.Models;
using System.Threading.Tasks;

namespace IxvoNix.Core.Interfaces
{
    public interface INotificationService 
    {
        Task<bool> SendNotification(Notification notification);
        Task SendSmsAsync(Sms sms);
    }
}
