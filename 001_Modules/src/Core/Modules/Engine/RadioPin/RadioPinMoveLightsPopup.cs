/*
 * Shows a progress popup with no buttons. Once it is visible, it stops transmit and sends a
 * no-target command carrying the new pin as parameter 2009. It closes itself when a six-second
 * progress animation ends, and RadioPinHelper awaits it during a pin change.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaLin
{
    public class RadioPinMoveLightsPopup : SelmerelPopup
    {
        private static readonly string PROGRESS_ANIMATION_KEY = "RadioPinMoveLightsPopupAnimation";

        private readonly ProgressBar _progress;
        private readonly int _pin;

        public RadioPinMoveLightsPopup(int pin)
        {
            _pin = pin;

            Title = Localization.Current.general_jaldalin;

            var stack = new StackLayout
            {
                Padding = 10,
                Spacing = 0,
            };

            var timeoutLabel = new SelmerelLabel
            {
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Moving your lights over, please wait..",
            };
            stack.Children.Add(timeoutLabel);

            _progress = new ProgressBar
            {
                Opacity = 1,
                Margin = new Thickness(0, 15, 0, 0),
            };
            stack.Children.Add(_progress);

            Content = stack;
        }

        /// <summary>
        /// The command goes out in OnAppearing, not in the constructor, so nothing is sent until
        /// the popup is shown. The animation moves Progress from 0 to 1 in 16 ms frames over 6000
        /// ms, then calls Close.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            CoreService.Current.StopTransmit(true, 0);

            var command = new BoxCommand
            {
                IsNoTargetCommand = true,
            };

            command.AddParam(2009, _pin);

            CoreService.Current.SendCommand(command, true, 0);

            this.Animate(PROGRESS_ANIMATION_KEY,
                (t) => _progress.Progress = t, 16, 6000,
                null,
                (arg1, arg2) => Close()
            );
        }
    }
}
