using Xamarin.Essentials;

namespace JalreZoLib
{
    /// <summary>
    /// The screen size the scan tool lays out with, in device-independent units.
    /// </summary>
    public static class JalreZoSizes
    {
        public static double ScreenHeight { get; private set; }

        public static void Init()
        {
            var info = DeviceDisplay.MainDisplayInfo;
            ScreenHeight = info.Height / (info.Density > 0 ? info.Density : 1);
        }
    }
}
