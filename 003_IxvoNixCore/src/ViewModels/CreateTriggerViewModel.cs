/*
 * Request body that TriggersService.CreateAsync posts to create a work week trigger.
 */
namespace IxvoNix.Core.ViewModels
{
    public class CreateTriggerViewModel
    {
        public string UserTag { get; set; }
        public int HoursOffset { get; set; }
    }
}
