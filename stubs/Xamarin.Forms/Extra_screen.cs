// Stand-in for Xamarin.Forms, more members that the start and the screen need: implicit styles added to a
// ResourceDictionary (stored under their target type's full name), the DebugRainbow attached property
// (Xamarin.Forms.DebugRainbows; a stored value, nothing is painted), and Effect.Resolve (an effect by its name; no
// platform implements one here, so it is the plain effect with that id).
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

    public partial class Effect
    {
        public static Effect Resolve(string name) => new Effect(name);
    }
}
