namespace IxvoNix.Core.Models
{
    /// <summary>
    /// The "notification" part of a push message; its Id tells repeated pushes apart.
    /// </summary>
    public class PushNotification
    {
        public string Id { get; set; }
        public string Message { get; set; }
    }
}
