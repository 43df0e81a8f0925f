/*
 * Pairs a DataType string with an untyped payload returned by GetObject.
 */
namespace IxvoNix.Core.Models
{
    public interface IPushNotificationData
    {
        string DataType { get; }

        object GetObject();
    }
}
