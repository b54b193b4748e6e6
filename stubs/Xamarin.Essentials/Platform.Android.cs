// Stand-in for Xamarin.Essentials.Platform on Android: the current activity, set by the main activity's Init call.
namespace Xamarin.Essentials
{
    public static partial class Platform
    {
        public static Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            CurrentActivity = activity;
        }
    }
}
