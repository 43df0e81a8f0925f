/*
 * Wraps an AlarmViewModel as a menu list entry whose item type is 1 when the alarm's UserId equals
 * the current user's id, and 2 otherwise.
 */
using IxvoNix.Android.UI.Interfaces;
using IxvoNix.Core.Helpers;
using IxvoNix.Core.ViewModels;

namespace IxvoNix.Android.UI.Lists
{
	public class MenuContentItem : IMenuItemsType
	{		
		public AlarmViewModel Alarm { get; set; }

		public int GetMenuItemsType()
		{
			if (this.Alarm.UserId == UserInfo.Id)
				return 1;
			else
				return 2;
		}

		public MenuContentItem(AlarmViewModel alarm)
		{
			this.Alarm = alarm;
		}

	}
}
