/*
 * A semi-transparent square button with rounded corners, sized to the shared standard height in
 * both directions.
 */
using Selmerel.Core;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CanvasButton : Button
    {
        public CanvasButton()
        {
            Opacity = 0.5;
            CornerRadius = 4;
            Margin = new Thickness(10);
            HeightRequest = WidthRequest = SelmerelSizes.StandardHeight;
        }
    }
}
