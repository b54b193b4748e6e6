/*
 * Builds a dark, fixed-height warning strip with a warning icon in a first column as wide as the
 * standard height and a bold, centered label beside it. Callers set the label through a write-only
 * text property, and an optional callback makes the whole banner tappable.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightWarningBanner : Grid
    {
        readonly Label _label;

        /// <summary>
        /// Write-only, so the shown text cannot be read back from the banner.
        /// </summary>
        public string Text
        {
            set
            {
                _label.Text = value;
            }
        }

        public LightWarningBanner(Action clicked)
        {
            BackgroundColor = SelmerelColors.DarkGrayColor;
            HeightRequest = SelmerelSizes.StandardHeight;
            Padding = new Thickness(SelmerelSizes.Spacing, 0, SelmerelSizes.Spacing, 0);

            // Only column 0 is defined; the label's column 1 falls back to Grid's default star
            // width and takes the remaining space.
            ColumnDefinitions.Add(new ColumnDefinition() { Width = SelmerelSizes.StandardHeight });

            // With a null callback no touch effect is attached, so the banner does not respond to
            // taps.
            if (clicked != null)
            {
                var gesture = new TouchEffect();
                gesture.Clicked += clicked;
                Effects.Add(gesture);
            }

            var image = new Image()
            {
                Source = ResourceHelper.GetImageSource("icon_warning.png"),
                WidthRequest = 30,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // Without a row or column, the icon lands in cell (0, 0).
            Children.Add(image);

            // InputTransparent lets taps on the text reach the banner's touch effect.
            _label = new SelmerelLabel
            {
                InputTransparent = true,
                TextColor = Color.Silver,
                FontSize = SelmerelSizes.Micro,
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            Children.Add(_label, 1, 0);
        }
    }
}
