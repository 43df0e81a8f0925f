/*
 * Holds compile-time settings for push notification registration: a sender id, a listen connection
 * string and a hub name. Callers get copies of these const values when they are compiled.
 */
namespace IxvoNix.Android
{
    public static class Constants
    {
        public const string SenderID = "<your-sender-id>";
        
        // Azure app backend
        public const string ListenConnectionString = "Endpoint=sb://<your-namespace>.servicebus.windows.net/;SharedAccessKeyName=<your-key-name>;SharedAccessKey=<your-shared-access-key>";
        public const string NotificationHubName = "IxvoNix";
    }
}
