/*
 * Presets a label as small, centered, dark-orange text; the private Start method loops forever,
 * fading it to opacity 0 and back to 1 over 1000 ms each way.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class CoreLabel : SelmerelLabel
    {
        public CoreLabel()
        {
            FontSize = SelmerelSizes.Micro;
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.Center;
            TextColor = Color.DarkOrange;
        }

        private async void Start()
        {
            while (true)
            {
                await this.FadeTo(0, 1000, Easing.CubicInOut);
                await this.FadeTo(1, 1000, Easing.CubicInOut);
            }
        }
    }
}
