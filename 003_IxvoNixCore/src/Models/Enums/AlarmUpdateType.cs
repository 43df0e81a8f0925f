/*
 * Two update choices for an alarm; Approve is the zero default.
 */
namespace IxvoNix.Core.Models.Enums
{
    public enum AlarmUpdateType
    {
        Approve,
        Reject
    }
}
