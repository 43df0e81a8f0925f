/*
 * Menu list header carrying its text; it reports item type 0, distinct from MenuContentItem's 1
 * and 2.
 */
using IxvoNix.Android.UI.Interfaces;

namespace IxvoNix.Android.UI.Lists
{
	public class MenuHeaderItem : IMenuItemsType
	{
		public string HeaderText { get; set; }

		public int GetMenuItemsType()
		{
			return 0;
		}

		public MenuHeaderItem(string _headerText)
		{
            HeaderText = _headerText;
		}

	}
}
