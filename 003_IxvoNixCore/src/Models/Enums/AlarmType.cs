/*
 * Distinguishes active from passive alarms; unset fields default to Active.
 */
namespace IxvoNix.Core.Models.Enums
{
    public enum AlarmType
    {
        Active,
        Passive
    }
}
