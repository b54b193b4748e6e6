/*
 * Draws a slider as a stretched background image under a faint black shadow, with a solid box
 * marking the current value; the box takes the main color and moves horizontally with the value.
 * Children added later draw on top, so the picker sits above the shadow and the image, and all
 * three are input-transparent so touches pass through them.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class GradientSlider : BaseSlider
    {
        private readonly BoxView _picker;

        public GradientSlider(string image)
        {
            var background = new Image()
            {
                Source = ResourceHelper.GetImageSource(image),
                Aspect = Aspect.Fill,
                InputTransparent = true,
            };

            var shadow = new BoxView
            {
                InputTransparent = true,
                Color = Color.Black,
                HorizontalOptions = LayoutOptions.Fill,
                Opacity = 0.15

            };

            _picker = new BoxView
            {
                WidthRequest = _pickerWidth,
                HeightRequest = _height,
                HorizontalOptions = LayoutOptions.Start,
                InputTransparent = true
            };

            Children.Add(background);
            Children.Add(shadow);
            Children.Add(_picker);
        }

        public override void UpdateMainColor(Color color)
        {
            base.UpdateMainColor(color);
            _picker.BackgroundColor = color;
        }

        protected override void UpdateControls()
        {
            // Offset across the usable width: with Width 300, _pickerWidth 20 and _borderWidth 2,
            // Value 50 of Maximum 100 gives 276 * 0.5 = 138, and Value 0 keeps the box at the left
            // edge.
            _picker.TranslationX = (Width - _pickerWidth - 2 * _borderWidth) * Value / Maximum;
        }
    }
}
