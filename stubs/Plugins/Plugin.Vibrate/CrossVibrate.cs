// Stands in for Plugin.Vibrate: the phone has no motor here, so the last vibration asked for
// is recorded for the device to show.
using System;

namespace Plugin.Vibrate
{
    public static class CrossVibrate
    {
        public static Vibrate Current { get; } = new Vibrate();
    }

    public class Vibrate
    {
        public TimeSpan? LastVibration { get; set; }

        public void Vibration(TimeSpan duration)
        {
            LastVibration = duration;
        }
    }
}
