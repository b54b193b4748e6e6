/*
 * Shows a hue slider with a scale beneath it: a GradientSlider across seven star columns in the
 * top row, and under it the labels 0, 60 … 360, each drawn in its own hue. The outer labels lean
 * toward their edges while 180 stays centered.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class HueSlider : Grid
    {
        public GradientSlider Slider { get; set; }

        public HueSlider()
        {
            RowDefinitions.Add(new RowDefinition() {Height = GridLength.Star});
            RowDefinitions.Add(new RowDefinition() {Height = GridLength.Auto});
            ColumnSpacing = 0;

            Slider = new GradientSlider("hue_slider_gradient.png"){Maximum = 360};    
            SetColumnSpan(Slider, 7);
            Children.Add(Slider);

            for (var i = 0; i <= 6; i++)
            {
                var value = i * 60;
                // For i = 2 the value is 120 and the hue 120/360 = 0.333, so that label is drawn
                // pure green.
                var hue = value / 360f;

                var label = new SelmerelLabel()
                {
                    Text = value.ToString(),
                    TextColor = Color.FromHsla(hue, 1f, 0.5f),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center
                };

                // Labels before 180 align Start and labels after it align End, so 0 and 360 stay
                // inside the grid edges.
                if (i != 3)
                    label.HorizontalOptions = i < 3 ? LayoutOptions.Start : LayoutOptions.End;

                ColumnDefinitions.Add(new ColumnDefinition{Width = GridLength.Star});
                Children.Add(label, i, 1);
            }
        }
    }
}
