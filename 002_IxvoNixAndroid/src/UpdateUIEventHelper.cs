using System;

namespace IxvoNix.Android
{
    /// <summary>
    /// Shared state of the active alarm across screens. WasTriggered is true while an alarm is
    /// raised, and UpdateUI tells the listening screens that a new alarm was stored.
    /// </summary>
    public static class UpdateUIEventHelper
    {
        public static bool WasTriggered;

        public static event EventHandler<UpdateUIEventArgs> UpdateUIChanged;

        public static void UpdateUI(object sender, int alarmId)
        {
            UpdateUIChanged?.Invoke(sender, new UpdateUIEventArgs());
        }
    }

    public class UpdateUIEventArgs : EventArgs
    {
    }
}
