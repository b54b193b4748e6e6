/*
 * Puts a 0–360 hue gradient slider above a row of seven bold labels (0, 60, … 360). Each label is
 * drawn in the hue it names, with 0 and 360 both red.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class HueSlider : Grid
    {
        public GradientSlider Slider { get; set; }

        public HueSlider()
        {
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ColumnSpacing = 0;

            Slider = new GradientSlider("hue_slider_gradient.png") { Maximum = 360 };
            Grid.SetColumnSpan(Slider, 7);
            Children.Add(Slider);

            for (var i = 0; i <= 6; i++)
            {
                var number = i * 60;
                var numberColorValue = number / 360f;

                var label = new SelmerelLabel
                {
                    Text = number.ToString(),
                    TextColor = Color.FromHsla(numberColorValue, 1, 0.5, 1),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.Center
                };

                // Labels left of the middle align to the start of their column and those right of
                // it to the end, so the 0 and 360 labels sit at the slider's edges. The 180 label
                // stays centered.
                if (i != 3)
                {
                    label.HorizontalOptions = i < 3 ? LayoutOptions.Start : LayoutOptions.End;
                }

                Children.Add(label, i, 1);
            }
        }
    }
}
