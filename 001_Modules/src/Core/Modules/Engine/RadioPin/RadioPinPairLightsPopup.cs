/*
 * A two-stage pairing popup. Cancel closes it with a Cancel result. OK swaps the buttons for Done,
 * stops transmit, sends a no-target command with the stored radio pin as parameter 2002, and runs
 * a 33-second progress bar. When that animation finishes, the popup closes with an Ok result.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaLin
{
    public class RadioPinPairLightsPopup : SelmerelPopup
    {
        private static readonly string PROGRESS_ANIMATION_KEY = "RadioPinPairLightsPopupAnimation";

        /// <summary>
        /// Stays hidden (opacity 0) until OK is pressed.
        /// </summary>
        private readonly ProgressBar _progress;

        public RadioPinPairLightsPopup()
        {
            Title = Localization.Current.sidebar_lights_pair_title;

            var stack = new StackLayout
            {
                Padding = 10,
                Spacing = 0,
            };

            var timeoutLabel = new SelmerelLabel
            {
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Localization.Current.sidebar_lights_pair_message,
            };
            stack.Children.Add(timeoutLabel);

            _progress = new ProgressBar
            {
                Opacity = 0,
                Margin = new Thickness(0, 15, 0, 0),
            };
            stack.Children.Add(_progress);

            Content = stack;

            AddButton(Localization.Current.general_cancel, CancelHandler);
            AddButton(Localization.Current.general_ok, OkHandler);
        }

        private void CancelHandler(object sender, System.EventArgs e)
        {
            PopupResult = PopupResult.Cancel;
            Close();
        }

        private void OkHandler(object sender, System.EventArgs e)
        {
            // Cancel and OK are removed so the pairing command can only be sent once per popup.
            ClearButtons();

            AddButton(Localization.Current.general_done, DoneHandler);

            CoreService.Current.StopTransmit(true, 0);

            var command = new BoxCommand
            {
                IsNoTargetCommand = true,
            };

            command.AddParam(2002, SelmerelPref.sp_radiopin);

            CoreService.Current.SendCommand(command, true, 0);

            _progress.Opacity = 1;
            this.Animate(PROGRESS_ANIMATION_KEY,
                (t) => _progress.Progress = t, 16, 33000,
                null,
                (arg1, arg2) => CloseMe()
            );
        }

        /// <summary>
        /// Sets Ok before closing, so the caller can tell a finished run from a cancel.
        /// </summary>
        private void CloseMe()
        {
            PopupResult = PopupResult.Ok;
            Close();
        }

        /// <summary>
        /// Done only aborts the progress animation. It sets no result and does not call Close
        /// itself.
        /// </summary>
        private void DoneHandler(object sender, System.EventArgs e)
        {
            this.AbortAnimation(PROGRESS_ANIMATION_KEY);
        }
    }
}
