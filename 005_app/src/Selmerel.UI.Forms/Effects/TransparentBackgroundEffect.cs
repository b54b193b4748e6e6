using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Clears the native background of a view (TransparentBackgroundEffectPlatform on Android).
    /// </summary>
    public class TransparentBackgroundEffect : RoutingEffect
    {
        public TransparentBackgroundEffect() : base("JaldaLin.TransparentBackgroundEffectPlatform")
        {
        }
    }
}
