/*
 * Runs and shows the legacy lights firmware upload. Appearing keeps the screen on, subscribes to
 * the shared updater's progress and starts the upload. Disappearing stops the upload, unsubscribes
 * and restores the screen setting from preferences. Progress events are handled on the main
 * thread. They toggle the controls and move the slider and size label while in progress. They stop
 * the upload when it finishes, and on failure they alert and return to the root page. The user can
 * also stop and restart the upload, step back one kilobyte, or drag the slider, whose value goes
 * to the updater and is latched when the touch ends.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using System;
using System.Diagnostics;

namespace JaldaLin
{
    public class LightsFirmwareUpdateLegacyProgressPage : SelmerelPage
    {
        /// <summary>
        /// The shared updater from CoreService, the same instance the load page filled with
        /// firmware.
        /// </summary>
        private readonly LightsFirmwareUpdaterLegacy _updater;
        private readonly Label _progressLabel;
        private readonly CustomSlider _progressSlider;
        private readonly TextButton _startButton;
        private readonly TextButton _stopButton;
        private readonly TextButton _minusKbButton;
        private readonly TextButton _doneButton;
        private readonly Label _finishedLabel;

        public LightsFirmwareUpdateLegacyProgressPage(ProductFirmware firmware) : base(true)
        {
            Title = Localization.Current.sidebar_update_lights;
            var message = GetWaitMessage(firmware.Product.Instruction);

            var info1 = new SelmerelLabel
            {
                TextColor = SelmerelColors.TextColor,
                FontSize = SelmerelSizes.Small,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = message,
            };
            var info2 = new SelmerelLabel
            {
                TextColor = SelmerelColors.TextColor,
                FontSize = SelmerelSizes.Small,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "0 KB",
            };
            _progressLabel = info2;

            _progressSlider = new CustomSlider();
            _progressSlider.ValueChanged += ProgressSliderValueChangedHandler;
            _progressSlider.ToucheEnded += ProgressSliderUnfocusedHandler;

            _stopButton = new TextButton
            {
                Text = Localization.Current.general_stop,
            };
            _stopButton.Clicked += StopButtonClickedHandler;

            _minusKbButton = new TextButton
            {
                Text = "-1",
            };
            _minusKbButton.Clicked += MinusKbButtonClickedHandler;

            _startButton = new TextButton
            {
                Text = "Start",
            };
            _startButton.Clicked += StartButtonClickedHandler;

            _doneButton = new TextButton
            {
                Text = Localization.Current.general_done,
            };
            _doneButton.Clicked += DoneButtonClickedHandler;

            var doneLabel = new SelmerelLabel
            {
                TextColor = SelmerelColors.TextColor,
                FontSize = SelmerelSizes.Small,
                Text = Localization.Current.lights_update_legacy_finished_info,
                HorizontalTextAlignment = TextAlignment.Center,
                IsVisible = false,
            };
            _finishedLabel = doneLabel;

            // Start and Stop share row 3 column 0, and -1 and Done share column 1. UpdateControls
            // shows one control of each pair.
            var grid = new Grid
            {
                Padding = SelmerelSizes.EditorPadding,
                RowSpacing = 20,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = GridLength.Star },
                },
            };

            grid.Children.Add(info1, 0, 0);
            Grid.SetColumnSpan(info1, 2);

            grid.Children.Add(info2, 0, 1);
            Grid.SetColumnSpan(info2, 2);

            grid.Children.Add(_progressSlider, 0, 2);
            Grid.SetColumnSpan(_progressSlider, 2);

            grid.Children.Add(_startButton, 0, 3);
            grid.Children.Add(_stopButton, 0, 3);
            grid.Children.Add(_minusKbButton, 1, 3);
            grid.Children.Add(_doneButton, 1, 3);

            grid.Children.Add(doneLabel, 0, 4);
            Grid.SetColumnSpan(doneLabel, 2);

            SetScrollContent(grid);
            _updater = CoreService.Current.LightsUpdaterLegacy;
        }

        protected override void OnAppearing()
        {
            // Keeps the display awake during the upload. OnDisappearing puts back the
            // ScreenKeepAlive preference.
            DeviceDisplay.KeepScreenOn = true;
            _updater.ProgressChanged += UpdaterProgressChangedHandler;
            _updater.StartUpload();

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Leaving the page stops the upload and drops the handler, so a later upload does not
            // update this page. This includes the pop after a failure or after Done.
            _updater.StopUpload();
            _updater.ProgressChanged -= UpdaterProgressChangedHandler;
            DeviceDisplay.KeepScreenOn = SelmerelPref.ScreenKeepAlive;

            base.OnDisappearing();
        }

        private void UpdaterProgressChangedHandler(LightsFirmwareUpdateItemLegacy info)
        {
            // All control changes are posted to the main thread, so the handler can be raised from
            // any thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                UpdateControls(info.State);

                switch (info.State)
                {
                    case FirmwareUpdateItemState.InProgress:
                        _progressSlider.Value = info.GetProgress();
                        _progressLabel.Text = info.GetProgressString();
                        break;
                    case FirmwareUpdateItemState.Finished:
                        // Finished stops the upload but leaves the page open, and Done then
                        // returns to the root.
                        _updater.StopUpload();
                        break;
                    case FirmwareUpdateItemState.Failed:
                        ErrorHandler(info.ErrorMessage);
                        break;
                }
            });
        }

        /// <summary>
        /// The InProgress state shows Stop and -1. Any other state, including Finished and Failed,
        /// shows Start, Done and the finished label.
        /// </summary>
        private void UpdateControls(int state)
        {
            var progress = state == FirmwareUpdateItemState.InProgress;
            _startButton.IsVisible = _doneButton.IsVisible = !progress;
            _stopButton.IsVisible = _minusKbButton.IsVisible = progress;
            _finishedLabel.IsVisible = !progress;
        }

        private void ErrorHandler(string errorMessage)
        {
            // The alert is not awaited, so the pop to root starts straight away.
            SelmerelNavigation.Current.DisplayAlert(errorMessage);
            SelmerelNavigation.PopToRootAsync();
        }

        private void ProgressSliderValueChangedHandler(object sender, double value)
        {
            // The slider's own Value is read and cast to float for SetProgress. The event's value
            // argument goes unused.
            var progress = (float)_progressSlider.Value;
            CoreService.Current.LightsUpdaterLegacy.SetProgress(progress);
        }

        private void ProgressSliderUnfocusedHandler()
        {
            _updater.LatchProgress();
        }

        /// <summary>
        /// These button handlers act on the upload only and leave the controls alone, and the next
        /// progress event updates them.
        /// </summary>
        private void MinusKbButtonClickedHandler(object sender, System.EventArgs e)
        {
            _updater.Minus1KB();
        }

        private void StartButtonClickedHandler(object sender, System.EventArgs e)
        {
            _updater.StartUpload();
        }

        private void StopButtonClickedHandler(object sender, System.EventArgs e)
        {
            _updater.StopUpload();
        }

        private void DoneButtonClickedHandler(object sender, System.EventArgs e)
        {
            SelmerelNavigation.PopToRootAsync();
        }

        /// <summary>
        /// Chooses the waiting text for the product's instruction and passes it through
        /// Utils.Esp32OrBox. Other instructions give empty text.
        /// </summary>
        private string GetWaitMessage(UpdateInstruction instruction)
        {
            switch (instruction)
            {
                case UpdateInstruction.OneButton:
                    return Utils.Esp32OrBox(Localization.Current.lights_update_legacy_wait_onebutton);
                case UpdateInstruction.OneButtonAx:
                    return Utils.Esp32OrBox(Localization.Current.lights_update_legacy_wait_onebutton_ax);
                case UpdateInstruction.TwoButtonsAx:
                    return Utils.Esp32OrBox(Localization.Current.lights_update_legacy_wait_ax);
                case UpdateInstruction.FourButtonsAl6:
                    return Utils.Esp32OrBox(Localization.Current.lights_update_legacy_wait_al6);
                default:
                    Debugger.Break();
                    return string.Empty;
            }
        }
    }
}
