/*
 * Draws a three-line menu icon from BoxViews over a transparent TouchButton, which carries the
 * Command and tints the background while touched. Line thickness, line spacing and the icon's
 * width come from the allocated height. RunAnimation rotates and slides the lines between the
 * three-bar and cross shapes under a named animation that IsAnimating can query.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace JaldaLin
{
    public class Hamburger : Grid
    {
        private readonly string AnimatingName;
        private readonly BoxView _line1, _line2, _line3;
        private readonly TouchButton _button;
        public ICommand Command { get => _button.Command; set => _button.Command = value; }

        public Hamburger()
        {
            AnimatingName = "hamburger-animation";
            
            _line1 = CreateLine();
            _line2 = CreateLine();
            _line3 = CreateLine();
            
            Children.Add(_line1);
            Children.Add(_line2);
            Children.Add(_line3);

            _button = new TouchButton
            {
                BackgroundColor = Color.Transparent,
                TouchBeginAction = OnTouchBegan,
                TouchEndAction = OnTouchEnded
            };
            VerticalOptions = LayoutOptions.Fill;
            // Added after the lines so the button covers them; the lines are also
            // InputTransparent.
            Children.Add(_button);
        }

        protected BoxView CreateLine()
        {
            return new BoxView
            {
                Color = Color.Silver,
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true,
                HeightRequest = 0
            };
        }

        private void OnTouchBegan()
        {
            BackgroundColor = Color.FromUint(0xFF707070);
        }
        
        private void OnTouchEnded()
        {
            BackgroundColor = Color.Transparent;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (height > 0)
            {
                _line1.TranslationY = -GetTranslation();
                _line3.TranslationY = GetTranslation();

                var lineHeight = Height * 0.04;
                _line1.HeightRequest = lineHeight;
                _line2.HeightRequest = lineHeight;
                _line3.HeightRequest = lineHeight;

                WidthRequest = Height * 0.55;
                Padding = new Thickness((Height - WidthRequest)/ 2, 0);
            }
        }

        private double GetTranslation()
        {
            return Height * 0.185;
        }
        
        public void RunAnimation(bool makeCross)
        {
            // The button stays disabled until the finish callback re-enables it, so taps during
            // the 350 ms run are ignored.
            _button.IsEnabled = false;
            
            // With makeCross true the angle runs from 0° to 45°: the top and middle lines turn to
            // −45°, the bottom line to +45°, and the outer lines slide from ±Height·0.185 to the
            // center, forming an X. With makeCross false it plays in reverse.
            var f = makeCross ? 0 : 45;
            var t = makeCross ? 45 : 0;

            var translation = makeCross ? GetTranslation() : 0;
            var backTranslation = makeCross ? 0 : GetTranslation();
                    
            var animation = new Animation();
            animation.Add(0, 1, new Animation(x => _line1.Rotation = x, -f, -t));
            animation.Add(0, 1, new Animation(x => _line2.Rotation = x, -f, -t));
            animation.Add(0, 1, new Animation(x =>  _line3.Rotation = x, f, t));
            animation.Add(0, 1, new Animation(x => _line1.TranslationY = x, -translation, -backTranslation));
            animation.Add(0, 1, new Animation(x => _line3.TranslationY = x, translation, backTranslation));
            // Steps every 16 ms over 350 ms with cubic ease-out, under AnimatingName so
            // IsAnimating can find it.
            animation.Commit(this, AnimatingName, 16, 350, Easing.CubicOut, (value, finished) => _button.IsEnabled = true);
        }

        public bool IsAnimating()
        {
            return this.AnimationIsRunning(AnimatingName);
        }
    }
}
