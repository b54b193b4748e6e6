/*
 * Builds a dark gray warning strip of standard height, with a warning icon in the fixed-width
 * first column and a bold, centered, tail-truncated label beside it. A caller sets the label
 * through the write-only Text property, and an optional callback makes the whole strip clickable
 * through a touch effect.
 */
using System;
using Selmerel.Connection.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class OneLightLightWarningBanner : Grid
    {
        private readonly Label _label;

        /// <summary>
        /// There is no getter, so the shown text cannot be read back through the banner.
        /// </summary>
        public string Text
        {
            set => _label.Text = value;
        }

        public OneLightLightWarningBanner(Action clicked = null)
        {
            BackgroundColor = SelmerelColors.DarkGrayColor;
            HeightRequest = SelmerelSizes.StandardHeight;
            Padding = 
                new Thickness(left: SelmerelSizes.Spacing, top: 0, right: SelmerelSizes.Spacing, bottom: 0);
            
            ColumnDefinitions.Add(
                new ColumnDefinition
                    {
                        Width = SelmerelSizes.StandardHeight
                    });

            // With no callback, no effect is added and the banner does not react to taps.
            if (clicked != null)
            {
                var tapGestureRecognizer = new TouchEffect(false);
                tapGestureRecognizer.Clicked += clicked;

                Effects.Add(tapGestureRecognizer);
            }

            var info = new Image
            {
                Source = ResourceHelper.GetImageSource("icon_warning.png"),
                   VerticalOptions = LayoutOptions.Center,
                   HorizontalOptions = LayoutOptions.StartAndExpand,
                  WidthRequest = 30,
                  HeightRequest = 30
            };

            Children.Add(info);


            // InputTransparent lets taps pass through the label to the grid, which carries the
            // touch effect.
            _label = new SelmerelMicroLabel
            {
                InputTransparent = true,
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };

            // Column 1, row 0 places the label to the right of the icon, which sits in column 0 by
            // default.
            ViewExtensions.Children_Add(this, _label, 1, 0);
        }
    }
}
