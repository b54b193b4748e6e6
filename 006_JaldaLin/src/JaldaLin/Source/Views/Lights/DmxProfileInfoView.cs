/*
 * List row for one DMX profile: a dark strip whose label shows the bound item's Text. The 1-unit
 * bottom margin leaves a gap between rows.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class DmxProfileInfoView : ContentView
    {
        public DmxProfileInfoView()
        {
            BackgroundColor = App.Colors.DarkGrayColor;
            Margin = new Thickness(0, 0, 0, 1);
            
            var label = new Label
            {
                Margin = new Thickness(App.Sizes.Spacing, 0),
                FontSize = App.Sizes.Small,
                TextColor = App.Colors.WhiteTextColor,
                VerticalTextAlignment = TextAlignment.Center
            };
            
            label.SetBinding(Label.TextProperty, "Text");

            Content = label;
        }
    }
}
