/*
 * Runs and monitors the legacy firmware upload and shows its progress in kilobytes on a slider.
 * The user can drag that slider to set the updater's progress. When the page appears, it keeps the
 * screen on, subscribes to LegacyUpdater progress events and starts the upload. When it
 * disappears, it stops the upload, unsubscribes and restores the screen setting from preferences,
 * so the upload runs only while this page is shown. Progress events are moved to the main thread,
 * where they toggle the buttons, move the slider or, on error, alert and return to the root page.
 * Slider releases and the -1 button send a new position through LegacyUpdateProgressThrottler.
 */
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace JaldaLin
{
    public class LegacyUpdateProgressPage : SelmerelPage
    {
        private readonly Label _progressLabel;
        private readonly CustomSlider _progressSlider;
        private readonly TextButton _startButton;
        private readonly TextButton _stopButton;
        private readonly TextButton _minusKbButton;
        private readonly TextButton _doneButton;
        private readonly Label _finishedLabel;

        /// <summary>
        /// True while the slider is being touched. During that time incoming progress leaves the
        /// slider and label alone, so the thumb stays where the user drags it.
        /// </summary>
        private bool _userInteracting = false;
        private readonly LegacyUpdateProgressThrottler _throttler;

        public LegacyUpdateProgressPage(ProductFirmware firmware)
        {
            Title = Localization.Current.sidebar_update_lights;

            _throttler = new LegacyUpdateProgressThrottler();

            string waitMessage = GetWaitMessage(firmware.Product.Instruction);

            var infoLabel = new SelmerelLabel()
            {
                Text = waitMessage,
                HorizontalTextAlignment = TextAlignment.Center
            };

            _progressLabel = new SelmerelLabel()
            {
                Text = "0 KB",
                HorizontalTextAlignment = TextAlignment.Center
            };

            _progressSlider = new CustomSlider();
            _progressSlider.ToucheEnded += ProgressSliderOnTouchEnd;
            _progressSlider.ToucheBegan += ProgressSliderOnTouch;

            _stopButton = new TextButton() { Text = Localization.Current.general_stop };
            _stopButton.Clicked += StopButtonClickedHandler;

            _minusKbButton = new TextButton() { Text = "-1" };
            _minusKbButton.Clicked += MinusKbButtonClickedHandler;

            _startButton = new TextButton() { Text = "Start" };
            _startButton.Clicked += StartButtonClickedHandler;

            _doneButton = new TextButton() { Text = Localization.Current.general_done };
            _doneButton.Clicked += DoneButtonClickedHandler;

            _finishedLabel = new SelmerelLabel()
            {
                Text = Localization.Current.lights_update_legacy_finished_info,
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false
            };

            var grid = new Grid
            {
                Padding = SelmerelSizes.EditorPadding,
                RowSpacing = 20,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            grid.Children.Add(infoLabel, 0, 0);
            grid.Children.Add(_progressLabel, 0, 1);
            grid.Children.Add(_progressSlider, 0, 2);
            // Start and Stop share cell (0,3), and -1 and Done share cell (1,3). UpdateControls
            // sets each pair to opposite visibility, so exactly one of each pair shows.
            grid.Children.Add(_startButton, 0, 3);
            grid.Children.Add(_stopButton, 0, 3);
            grid.Children.Add(_minusKbButton, 1, 3);
            grid.Children.Add(_doneButton, 1, 3);
            grid.Children.Add(_finishedLabel, 0, 4);

            Grid.SetColumnSpan(infoLabel, 2);
            Grid.SetColumnSpan(_progressLabel, 2);
            Grid.SetColumnSpan(_progressSlider, 2);
            Grid.SetColumnSpan(_finishedLabel, 2);

            SetScrollContent(grid);
        }

        protected override void OnAppearing()
        {
            // The screen stays on while the upload runs. OnDisappearing restores the user's
            // preference rather than simply turning it off.
            DeviceDisplay.KeepScreenOn = true;

            LegacyUpdater.Current.ProgressChanged += UpdaterProgressChangedHandler;
            // Subscribing before starting means events raised as the upload starts already reach
            // the handler.
            LegacyUpdater.Current.StartUpload();

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // The upload stops on any departure, including Done, errors and back navigation. The
            // handler is then removed so the page no longer receives events.
            LegacyUpdater.Current.StopUpload();
            LegacyUpdater.Current.ProgressChanged -= UpdaterProgressChangedHandler;
            DeviceDisplay.KeepScreenOn = SelmerelPref.screen_keepalive;

            base.OnDisappearing();
        }

        private void UpdaterProgressChangedHandler(LegacyProgress context)
        {
            // All control updates are queued onto the main thread, whatever thread raised the
            // event.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Buttons are updated for every state, including states that get no other handling
                // in the switch below.
                UpdateControls(context.State, context.Success);

                switch (context.State)
                {
                    case LegacyState.UPLOAD:
                        UpdateProgressUI(context);
                        break;
                    case LegacyState.FINISHED:
                        UpdateProgressUI(context);
                        break;
                    case LegacyState.ERROR:
                        ErrorHandler(context.ErrorMessage);
                        break;
                }
            });
        }

        private void UpdateProgressUI(LegacyProgress progress)
        {
            // The maximum is in kilobytes, so 204800 total bytes gives a maximum of 200. It is
            // updated even while the user is dragging.
            _progressSlider.Maximum = progress.BytesTotal / 1024;

            int value = progress.GetProgress();
            string progressString = progress.GetProgressString();

            if (!_userInteracting)
            {
                _progressSlider.Value = value;
                _progressLabel.Text = progressString;
            }
        }

        private void UpdateControls(LegacyState state, bool success)
        {
            // Traced cases: UPLOAD without success shows Stop and -1. FINISHED with success shows
            // Start, Done and the finished text. Any other state without success shows only Start
            // and Done.
            var isWriting = state == LegacyState.UPLOAD;

            _startButton.IsVisible = _doneButton.IsVisible = !isWriting || success;
            _stopButton.IsVisible = _minusKbButton.IsVisible = isWriting && !success;
            _finishedLabel.IsVisible = success;
        }

        private void ErrorHandler(string errorMessage)
        {
            // The alert is not awaited, so the pop to root starts at once.
            SelmerelNavigation.Current.DisplayAlert(errorMessage);
            SelmerelNavigation.Current.PopToRootAsync();
        }

        private void ProgressSliderOnTouch()
        {
            _userInteracting = true;
        }

        private void ProgressSliderOnTouchEnd()
        {
            _userInteracting = false;
            // The dragged position is sent only on release, not during the drag.
            SetProgress();
        }

        private void MinusKbButtonClickedHandler(object sender, EventArgs e)
        {
            // Sends one less than the slider's current value and leaves the slider itself
            // unchanged.
            SetProgress(-1);
        }

        private void SetProgress(int offset = 0)
        {
            // The slider value is truncated, so 57.8 with offset -1 sends 56.
            int progress = (int)_progressSlider.Value + offset;

            // The value reaches the updater only through the throttler's OnSend, not directly.
            _throttler.Send(progress);
        }

        private void StartButtonClickedHandler(object sender, EventArgs e)
        {
            // Makes the same StartUpload call that OnAppearing makes.
            LegacyUpdater.Current.StartUpload();
        }

        private void StopButtonClickedHandler(object sender, EventArgs e)
        {
            LegacyUpdater.Current.StopUpload();
        }

        private void DoneButtonClickedHandler(object sender, EventArgs e)
        {
            // Popping to root makes this page disappear, and OnDisappearing then stops the upload.
            SelmerelNavigation.Current.PopToRootAsync();
        }

        /// <summary>
        /// Uses the same four instructions as the magic page's prompt, mapped to the waiting
        /// messages. Other values break into an attached debugger and give an empty label.
        /// </summary>
        private string GetWaitMessage(UpdateInstruction instruction)
        {
            switch (instruction)
            {
                case UpdateInstruction.ONEBUTTON:
                    return Localization.Current.lights_update_legacy_wait_onebutton;
                case UpdateInstruction.ONEBUTTON_AX:
                    return Localization.Current.lights_update_legacy_wait_onebutton_ax;
                case UpdateInstruction.AX:
                    return Localization.Current.lights_update_legacy_wait_ax;
                case UpdateInstruction.AL6:
                    return Localization.Current.lights_update_legacy_wait_al6;
            }

            Debugger.Break();
            return string.Empty;
        }
    }
}
