using IxvoNix.Core.Models;

namespace IxvoNix.Core.Helpers
{
    /// <summary>
    /// The nearest beacon of the last ranging scan; null when none is in range.
    /// </summary>
    public static class GlobalBeacon
    {
        public static SharedBeacon Closest { get; set; }
    }
}
