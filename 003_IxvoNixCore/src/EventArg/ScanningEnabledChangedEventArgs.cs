/*
 * Event data reporting whether beacon scanning has just been enabled or disabled.
 */
namespace IxvoNix.Core.EventArg
{
    public class ScanningEnabledChangedEventArgs: System.EventArgs
    {
        public bool Enabled { get; set; }

        public ScanningEnabledChangedEventArgs(bool enabled)
        {
            Enabled = enabled;
        }
    }
}
