// Stands in for Plugin.Vibrate: the phone has no motor here, so a vibration does nothing.
using System;

namespace Plugin.Vibrate
{
    public static class CrossVibrate
    {
        public static Vibrate Current { get; } = new Vibrate();
    }

    public class Vibrate
    {
        public void Vibration(TimeSpan duration)
        {
        }
    }
}
