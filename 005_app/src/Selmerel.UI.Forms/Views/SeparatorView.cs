/*
 * Builds a section separator: a fixed-height grid with a vertically centered caption and a
 * one-unit silver line along its bottom edge, plus half the standard spacing below. The line is
 * added after the label, so it draws over the label wherever they overlap.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class SeparatorView : Grid
    {
        public SeparatorView(string text)
        {
            HeightRequest = SelmerelSizes.StandardHeight;
            Margin = new Thickness(0, 0, 0, SelmerelSizes.StandardSpacing / 2);
            BoxView boxView = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                BackgroundColor = Colors.Silver,
                VerticalOptions = LayoutOptions.End,
            };
            var label = new SelmerelLabel
            {
                Text = text,
                VerticalOptions = LayoutOptions.Center
            };
            Children.Add(label);
            Children.Add(boxView);
        }
    }
}
