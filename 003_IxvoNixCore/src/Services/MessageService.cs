/*
 * Posts a Message to the messages route through HttpClientHelper and returns the helper's success
 * flag; no state is kept.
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
    public class MessageService : IMessageService
    {
        public MessageService()
        {

        }
        public async Task<bool> SendMessage(Message message)
        {
            return await HttpClientHelper.PostBoolAsync($"messages", message);
        }
    }
}
