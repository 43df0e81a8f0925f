/*
 * Vibrates the device once through Plugin.Vibrate, for SettingsHelper.VibrateDuration read as
 * seconds.
 */
using Plugin.Vibrate;
using System;

namespace IxvoNix.Core.Helpers
{
    public static class Vibration
    {
        public static void Vibrate()
        {
            CrossVibrate.Current.Vibration(TimeSpan.FromSeconds(SettingsHelper.VibrateDuration));
        }
    }
}
