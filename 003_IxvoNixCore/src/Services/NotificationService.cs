/*
 * Sends notifications through two REST routes. A push notification returns a success flag, and an
 * SMS call returns nothing.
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
    public class NotificationService : INotificationService
    {
        public NotificationService()
        {

        }
        public async Task<bool> SendNotification(Notification notification)
        {
            return await HttpClientHelper.PostBoolAsync("notifications/apns", notification);
        }

        public async Task SendSmsAsync(Sms sms)
        {
            // This overload takes no result type, so callers learn only that the call completed.
            await HttpClientHelper.PostAsync("notifications/sms", sms);
        }
        
    }
}
