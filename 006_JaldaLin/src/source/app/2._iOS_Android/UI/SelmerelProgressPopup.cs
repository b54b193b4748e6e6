/*
 * A modal popup that shows a message and an optional progress bar. A cancel button appears when a
 * token source or cancel text is given. Cancel signals the token source if there is one, calls the
 * OnCancel hook for subclasses, then closes the popup.
 */
using System.Threading;
using Xamarin.Forms;

namespace JaldaLin {
    public class SelmerelProgressPopup : BasePopup, IProgressPopup {
        private readonly Label _message;
        private readonly ProgressBar _progress;
        private readonly CancellationTokenSource _cts;

        /// <summary>
        /// Write-only; the label shows "..." until a message is set.
        /// </summary>
        public string Message {
            set {
                _message.Text = value;
            }
        }

        public double Progress {
            set {
                _progress.Progress = value;
            }
        }

        public SelmerelProgressPopup(CancellationTokenSource cts = null, bool showProgress = false, string cancelText = null) {
            Title = Localization.Current.general_jaldalin;
            IsModal = true;
            _cts = cts;

            _message = new Label {
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "..."
            };
            _progress = new ProgressBar { IsVisible = showProgress };
            Content = new StackLayout { Children = { _message, _progress } };

            // With only cancelText given, the button still runs OnCancel and closes the popup,
            // with no token to signal.
            if (cts != null || cancelText != null)
                AddButton(cancelText ?? Localization.Current.general_cancel, (s, e) => Cancel());
        }

        protected virtual void OnCancel() {
        }

        public void Cancel() {
            _cts?.Cancel();
            OnCancel();
            Close();
        }
    }
}
