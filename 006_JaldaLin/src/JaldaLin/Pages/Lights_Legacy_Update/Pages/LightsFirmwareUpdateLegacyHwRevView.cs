/*
 * Builds one row for the hardware-revision list: a bundled image for that revision next to a
 * localized caption. A touch effect supplies clicks, which are passed on through the public
 * Clicked action. Press and release events flash the accent color as feedback.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public partial class LightsFirmwareUpdateLegacyHwRevView : Grid
    {
        /// <summary>
        /// Invoked on each tap. Null when no one has subscribed, which the handler allows for.
        /// </summary>
        public Action Clicked;

        public LightsFirmwareUpdateLegacyHwRevView(int hwrev)
        {
            Padding = 10;
            BackgroundColor = SelmerelColors.DarkGrayColor;
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = new GridLength(100)}
            };
            // Pads the revision to three digits, so revision 5 becomes "005", giving
            // "display_hw005.png" and the caption argument "HW005".
            var hwrevstr = hwrev.ToString("000");
            var imageResource = $"display_hw{hwrevstr}.png";
            var image = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ResourceHelper.GetImageSource(imageResource)
            };
            var text = string.Format(Localization.Current.lights_update_legacy_hw, "HW"+hwrevstr);
            var textLabel = new SelmerelLabel
            {
                Text = text,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            var recognizer = new TouchEffect();
            recognizer.Clicked += ClickedHandler;
            recognizer.TouchAction += TouchActionHandler;
            
            Children.Add(image);
            // Only the first column has a fixed width of 100. Column 1 is created implicitly when
            // the label is added there.
            Children.Add(textLabel, 1, 0);
            Effects.Add(recognizer);
        }

        void ClickedHandler()
        {
            Clicked?.Invoke();
        }
        
        void TouchActionHandler(object sender, TouchActionEventArgs e)
        {
            switch (e.Type)
            {
                case TouchActionType.Pressed:
                {
                    // Saves the current color before showing the accent, so a later Released or
                    // Cancelled event can put it back.
                    _backgroundColor = BackgroundColor;
                    BackgroundColor = SelmerelColors.AccentColor;
                    break;
                }
                case TouchActionType.Released:
                case TouchActionType.Cancelled:
                {
                    BackgroundColor = _backgroundColor;
                    break;
                }
            }
        }
    }
}
