// Stands in for the Plugin.Vibrate package (Xam.Plugins.Vibrate): the vibration is printed as one line.
using System;

namespace Plugin.Vibrate
{
    public class CrossVibrate
    {
        public static CrossVibrate Current { get; } = new CrossVibrate();

        public void Vibration(int milliseconds = 500)
        {
            Console.WriteLine($"(vibrate {milliseconds} ms)");
        }
    }
}
