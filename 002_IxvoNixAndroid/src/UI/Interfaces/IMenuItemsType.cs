/*
 * Declares a contract whose implementers report a menu items type as an integer.
 */
namespace IxvoNix.Android.UI.Interfaces
{
    public interface IMenuItemsType
    {
        int GetMenuItemsType();
    }
}
