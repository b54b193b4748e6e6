/*
 * A selectable shuffle-icon button whose padding lets its background show as a frame,
 * accent-coloured when selected and gray otherwise.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class RandomButton : ContentView
    {
        public Command Command { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                BackgroundColor = IsSelected ? App.Colors.AccentColor : App.Colors.GrayColor;
            }
        }

        public RandomButton()
        {
            Padding = App.Sizes.EffectEditorBorderWidth;
            Content = new Image
            {
                BackgroundColor = Color.Black,
                Source = ResourceHelper.GetImageSource("ic_action_shuffle.png")
            };

            var touchEffect = new TouchEffect();
            touchEffect.Clicked += TouchEffectClickedHandler;
            Effects.Add(touchEffect);
        }

        private void TouchEffectClickedHandler()
        {
            // A click does not toggle IsSelected; the command, run with this button as its
            // parameter, is left to decide the state.
            Command?.Execute(this);
        }
    }
}
