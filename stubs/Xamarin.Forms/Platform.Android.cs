// Stand-in for Xamarin.Forms.Platform.Android: the base of the app's Android effects, on the Android stand-in's views.
namespace Xamarin.Forms.Platform.Android
{
    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.View, global::Android.Views.View>
    {
    }
}
