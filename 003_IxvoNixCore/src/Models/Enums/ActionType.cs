/*
 * Enumerates four action kinds; Alarm, being zero, is the default.
 */
namespace IxvoNix.Core.Models.Enums
{
    public enum ActionType
    {
        Alarm,
        AlarmUpdate,
        PassiveTrigger,
        AlarmTerminate
    }
}
