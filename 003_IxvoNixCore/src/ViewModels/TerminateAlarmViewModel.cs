/*
 * Request body that AlarmService.TerminateAlarmAsync posts to terminate an alarm.
 */
namespace IxvoNix.Core.ViewModels
{
    public class TerminateAlarmViewModel
    {
        public string UserId { get; set; }
        public string ClientId { get; set; }
        public string From { get; set; }
    }
}
