/*
 * Draws a round color swatch button: setting Color stores the TrueColor and paints the background
 * from it through TrueColorFactoryX.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class RoundButton : Button
    {
        private TrueColor _color;

        public TrueColor Color
        {
            get => _color;
            set
            {
                _color = value;
                BackgroundColor = TrueColorFactoryX.ToColor(_color);
            }
        }

        public RoundButton()
        {
            HeightRequest = SelmerelSizes.StandardHeight;
            WidthRequest = SelmerelSizes.StandardHeight;
            Margin = new Thickness(5, 0);
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.CenterAndExpand;
            BorderColor = SelmerelColors.AccentColor;
            // A corner radius of half the width turns the square button into a circle; a width of
            // 40 gives a radius of 20.
            CornerRadius = (int) (WidthRequest / 2);
        }

    }
}
