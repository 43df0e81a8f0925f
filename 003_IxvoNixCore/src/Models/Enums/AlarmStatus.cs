/*
 * Two alarm states; an unset value defaults to Active, which is zero.
 */
namespace IxvoNix.Core.Models.Enums
{
    public enum AlarmStatus
    {
        Active,
        Rejected
    }
}
