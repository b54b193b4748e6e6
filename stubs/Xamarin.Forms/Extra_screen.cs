// Stand-in for Xamarin.Forms, more members that the start and the screen need: implicit styles added to a
// ResourceDictionary (stored under their target type's full name) and the DebugRainbow attached property
// (Xamarin.Forms.DebugRainbows; a stored value, nothing is painted).
namespace Xamarin.Forms
{
    public static class ResourceDictionaryStyles
    {
        public static void Add(this ResourceDictionary resources, Style implicitStyle) => resources[implicitStyle.TargetType.FullName] = implicitStyle;
    }

    public static class DebugRainbow
    {
        public static readonly BindableProperty ShowColorsProperty = BindableProperty.CreateAttached("ShowColors", typeof(bool), typeof(DebugRainbow), false);
    }
}
