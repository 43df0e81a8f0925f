/*
 * Declares a single Notify callback that takes no arguments and returns nothing.
 */
namespace IxvoNix.Android
{
    public interface INotifyFragment
    {
        void Notify();
    }
}
