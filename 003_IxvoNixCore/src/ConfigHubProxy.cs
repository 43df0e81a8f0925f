/*
 * Keeps client settings in step with a server hub. InitAsync opens a SignalR connection that uses
 * WebSockets only and authenticates with the stored token, and each "UpdateConfiguration" message
 * is decoded and dispatched by its MessageType. A hub update overwrites the hub name and
 * connection in SettingsHelper and then raises OnUpdateHubSettings. A phone number update only
 * overwrites the stored number and raises nothing. A token should be stored before InitAsync
 * starts the connection.
 */
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.Models.Communication;
using IxvoNix.Core.Services;
using System;
using System.Threading.Tasks;

namespace IxvoNix.Core
{
    public class ConfigHubProxy
    {
        private ConfigurationService _configurationService;
        /// <summary>
        /// Raised only after both hub values have been written, so handlers can read the new values
        /// from SettingsHelper.
        /// </summary>
        public event EventHandler OnUpdateHubSettings;

        public ConfigHubProxy()
        {
            _configurationService = new ConfigurationService();
        }

        public async Task InitAsync()
        {
            var hubConnection = new HubConnectionBuilder()
                .WithUrl(RestApiSettings.ProxyUrl, opts =>
                {
                    opts.Transports = HttpTransportType.WebSockets;

                    // The lambda reads SettingsHelper.AuthToken each time the connection asks for
                    // a token, not once when the connection is built.
                    opts.AccessTokenProvider = () =>
                    {
                        return Task.FromResult(SettingsHelper.AuthToken);
                    };

                })
                .Build();

            hubConnection.On<object>("UpdateConfiguration", message =>
            {
                this.ProcessMessage(message.ToString());
            });

            await hubConnection.StartAsync();
        }

        private void ProcessMessage(string message)
        {
            var baseMessage = MessageConverter.DeserializeMessage(message);
            // Dispatch is by the MessageType string; any other value falls to default and the
            // message is ignored.
            switch (baseMessage.MessageType)
            {
                case "UpdateHubMessage":
                    UpdateHubSettingsAsync((UpdateHubMessage)baseMessage);
                    break;
                case "UpdateTwilioMessage":
                    UpdateTwilioSettingsAsync((UpdateTwilioMessage)baseMessage);
                    break;
                default:
                    break;
            }
        }

        public void UpdateHubSettingsAsync(UpdateHubMessage hubMessage)
        {
            // A null message sets both values to null, and the event below is still raised.
            SettingsHelper.HubName = hubMessage?.HubName;
            SettingsHelper.HubConnection = hubMessage?.HubConnection;
            this.OnUpdateHubSettings?.Invoke(this, new EventArgs());
        }

        public void UpdateTwilioSettingsAsync(UpdateTwilioMessage twilioMessage)
        {
            SettingsHelper.TwlioNumber = twilioMessage?.PhoneNumber;
        }
    }
}
