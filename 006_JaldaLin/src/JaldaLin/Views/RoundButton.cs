/*
 * A circular button that shows a TrueColor as its background and an accent border only while it is
 * being touched.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class RoundButton : TouchButton
    {
        private TrueColor _color;

        public RoundButton()
        {
            HeightRequest = App.Sizes.StandardHeight;
            WidthRequest = App.Sizes.StandardHeight;
            Margin = new Thickness(5, 0);
            VerticalOptions = LayoutOptions.Center;
            HorizontalOptions = LayoutOptions.CenterAndExpand;
            BorderColor = App.Colors.AccentColor;
            // Half the width as the corner radius turns the square button into a circle.
            CornerRadius = (int)(WidthRequest / 2);
        }

        public override void OnTouchBegin()
        {
            base.OnTouchBegin();
            BorderWidth = 4;
        }

        public override void OnTouchEnd()
        {
            base.OnTouchEnd();
            BorderWidth = 0;
        }

        public TrueColor Color
        {
            get => _color;
            set
            {
                _color = value;
                // The TrueColor is stored as given, and its converted color becomes the
                // background.
                BackgroundColor = TrueColorFactoryX.ToColor(_color);
            }
        }
    }
}
