/*
 * A tappable shuffle image whose selected state shows only as its background color: accent when
 * selected, gray otherwise. A tap runs the assigned Command and passes the button itself as the
 * parameter.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class RandomButton : ContentView
    {
        private bool _isSelected;
        public Command Command { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // Setting IsSelected changes only the color and raises nothing. The color shows as
                // a border of EffectEditorBorderWidth around the black image.
                BackgroundColor = IsSelected ? SelmerelColors.AccentColor : SelmerelColors.GrayColor;
            }
        }

        public RandomButton()
        {
            Padding = SelmerelSizes.EffectEditorBorderWidth;
            Image img = new Image
            {
                BackgroundColor = Colors.Black,
                Source = ResourceHelper.GetImageSource("ic_action_shuffle.png")
            };
            Content = img;

            var gr = new TapGestureRecognizer();
            gr.Tapped += TappedHandler;
            GestureRecognizers.Add(gr);
        }

        private void TappedHandler(object sender, System.EventArgs e)
        {
            // If no Command is assigned, a tap does nothing.
            Command?.Execute(this);
        }
    }
}
