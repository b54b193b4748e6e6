/*
 * Draws a three-line menu icon from thin BoxViews, with a transparent Button laid over them to
 * take taps. Line thickness, spacing and the control's width are recomputed from its height on
 * every size allocation. RunAnimation morphs the lines between the stacked shape and a cross over
 * 350 ms and keeps the button disabled until the animation finishes. IsAnimating looks the
 * animation up by the same name it was committed under.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace JaldaLin
{
    public class Hamburger : Grid
    {
        readonly BoxView _line1;
        readonly BoxView _line2;
        readonly BoxView _line3;
        readonly Button _button;

        public ICommand Command
        {
            set => _button.Command = value;
        }
        /// <summary>
        /// RunAnimation commits under this name and IsAnimating queries it, so both must use the
        /// same value.
        /// </summary>
        private readonly string AnimatingName = "hamburger-animation";

        public Hamburger()
        {
            _line1 = CreateLine();
            _line2 = CreateLine();
            _line3 = CreateLine();
            Children.Add(_line1);
            Children.Add(_line2);
            Children.Add(_line3);

            // The button is added after the lines, so it sits on top of them and takes the taps;
            // the lines are InputTransparent anyway.
            _button = new Button
            {
                BackgroundColor = Colors.Transparent,
                AutomationId = "hamburger_button"
            };

            VerticalOptions = LayoutOptions.Fill;
            Children.Add(_button);
        }

        BoxView CreateLine()
        {
            // The height starts at 0 and gets its real value in OnSizeAllocated once the control's
            // height is known.
            return new BoxView
            {
                Color = Colors.Silver,
                VerticalOptions = LayoutOptions.Center,
                InputTransparent = true,
                HeightRequest = 0
            };
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Early allocations can report no height yet, and ratios of a zero height would
            // collapse the lines.
            if (height > 0)
            {
                // For a height of 40 the lines sit 7.4 above and below centre and are about 1.6
                // thick, the width becomes 22, and the side margins are 9 each, which centres the
                // icon in a square.
                _line1.TranslationY = -GetTranslation();
                _line3.TranslationY = +GetTranslation();

                double lineHeight = Height * 0.040f;
                _line1.HeightRequest = lineHeight;
                _line2.HeightRequest = lineHeight;
                _line3.HeightRequest = lineHeight;

                WidthRequest = Height * 0.55;
                Margin = new Thickness((Height - WidthRequest) / 2, 0);
            }
        }

        double GetTranslation()
        {
            return Height * 0.185;
        }

        public void RunAnimation(bool makeCross)
        {
            _button.IsEnabled = false;

            int angle1 = makeCross ? 0 : +45;
            int angle2 = makeCross ? +45 : 0;
            double translation1 = makeCross ? +GetTranslation() : 0;
            double translation2 = makeCross ? 0 : +GetTranslation();

            var animation = new Animation();
            animation.Add(0, 1, new Animation(x => _line1.Rotation = x, -angle1, -angle2));
            animation.Add(0, 1, new Animation(x => _line2.Rotation = x, -angle1, -angle2));
            animation.Add(0, 1, new Animation(x => _line3.Rotation = x, +angle1, +angle2));
            animation.Add(0, 1, new Animation(x => _line1.TranslationY = x, -translation1, -translation2));
            animation.Add(0, 1, new Animation(x => _line3.TranslationY = x, +translation1, +translation2));
            // The animation ticks every 16 ms over 350 ms, and the finished callback turns the
            // button back on, so taps made during the morph are ignored.
            animation.Commit(
                this,
                AnimatingName,
                16,
                350,
                Easing.CubicOut,
                (t, f) =>
                {
                    _button.IsEnabled = true;
                });
        }

        public bool IsAnimating()
        {
            return this.AnimationIsRunning(AnimatingName);
        }
    }
}
