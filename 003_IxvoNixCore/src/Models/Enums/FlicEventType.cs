/*
 * Three event kinds: single click, double click, hold; SingleClick is zero.
 */
namespace IxvoNix.Core.Models.Enums
{
    public enum FlicEventType
    {
        SingleClick,
        DoubleClick,
        Hold
    }
}
