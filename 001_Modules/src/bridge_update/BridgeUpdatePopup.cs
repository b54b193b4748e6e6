/*
 * Modal popup that runs a bridge firmware update and shows its progress. On appearing it keeps the
 * screen awake and starts the shared BridgeUpdater with itself as the listener; on disappearing it
 * stops the updater and restores the screen-keepalive preference. Updater callbacks arrive through
 * IBridgeUpdateListener and are posted to the main thread before any label is touched. The Cancel
 * button is hidden while memory is being formatted and shown again once byte progress arrives.
 * OnFinish stores the result and closes with PopupResult.Ok whatever the outcome, so callers read
 * UpdateResult to tell success from failure.
 */
using System;
using Selmerel.Core;
using Selmerel.Keypad.Common;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace JaldaLin
{
    public class BridgeUpdatePopup : SelmerelPopup, IBridgeUpdateListener
    {
        private const string TAG = "BridgeUpdate/BridgeUpdatePopup";
        private readonly ProductFirmware _firmware;
        /// <summary>
        /// Set on the main thread just before the popup closes; callers read it after the popup
        /// returns.
        /// </summary>
        public BridgeUpdateResult UpdateResult { get; private set; }

        /// <summary>
        /// Resolved on each access, so Start, Stop and Cancel reach whichever updater is current at
        /// that moment.
        /// </summary>
        private BridgeUpdater Updater => BridgeUpdater.Current;
        private readonly Label _progress;
        private readonly Button _cancel;

        public BridgeUpdatePopup(ProductFirmware firmware)
        {
            Logger.Info(TAG);
            _firmware = firmware;
            IsModal = true;
            Title = Localization.Current.bridge_update_header;

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            grid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            grid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            var loader = new ActivityIndicator {
                Color = Colors.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true
            };
            grid.Children_Add(loader, 0, 0);
            var desc = new MyLabel {Text = Localization.Current.bridge_update_desc};
            grid.Children_Add(desc, 0, 1);
            _progress = new MyLabel();
            grid.Children_Add(_progress, 0, 2);

            // The label reads "from <installed> to <new>", with the installed version taken from
            // CoreService when the popup is constructed.
            var fwOld = CoreService.Current.FirmwareVersion;
            var fwNew = _firmware.Version;
            string text = $"{Localization.Current.general_from} {fwOld} {Localization.Current.general_to} {fwNew}";
            var v = new MyLabel {Text = text};
            grid.Children_Add(v, 0, 3);

            Content = grid;
            // The reference is kept so that formatting callbacks can hide the button and progress
            // callbacks can show it again.
            _cancel = AddButton(Localization.Current.general_cancel, CancelHandler);
        }

        public override void OnAppearing()
        {
            Logger.Info(TAG);
            base.OnAppearing();
            // The screen stays on for the whole transfer; OnDisappearing restores the user's
            // preference.
            DeviceDisplay.KeepScreenOn = true;
            // Passing this registers the popup as the receiver of the progress, formatting and
            // finish callbacks.
            Updater.Start(this, _firmware);
        }

        public override void OnDisappearing()
        {
            Logger.Info(TAG);
            Updater.Stop();
            DeviceDisplay.KeepScreenOn = SelmerelPref.screen_keepalive;
            base.OnDisappearing();
        }

        private async void FlashFormatHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);
            var isConfirm = await SelmerelNavigation.Current.DisplayConfirmationAlert();
            if (!isConfirm)
                return;
            Updater.DebugFlashFormat();
        }

        private async void CancelHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);
            // Cancel takes effect only after the user confirms; the popup is not closed here but
            // later, through OnFinish.
            var isConfirm = await SelmerelNavigation.Current.DisplayConfirmationAlert(Localization.Current.bridge_update_break_message);
            if (!isConfirm)
                return;
            Updater.Cancel();
        }

        /// <summary>
        /// Can be called off the UI thread, so the label update is posted to the main thread.
        /// </summary>
        void IBridgeUpdateListener.OnProgress(int progress, int size, string info)
        {
            Logger.Info(TAG, $"progress:{progress}, size:{size}, info:{info}");
            Device.BeginInvokeOnMainThread(() => OnProgressUI(progress, size, info));
        }

        private void OnProgressUI(int progress, int size, string info)
        {
            // Example: progress 2048 and size 65536 give "2048 of 65536 bytes ..." with localized
            // words; a non-empty info wraps the text in line breaks and appends itself.
            string s = $"{progress} {Localization.Current.general_of} {size} bytes {Localization.Current.box_update_transmitted}.";
            if (!string.IsNullOrEmpty(info))
            {
                s = $"\n{s}\n{info}";
            }
            _progress.Text = s;
            // Shows Cancel again after a formatting phase hid it.
            if (_cancel.IsVisible == false)
            {
                _cancel.IsVisible = true;
            }
        }

        void IBridgeUpdateListener.OnFormatting(int progress)
        {
            Logger.Info(TAG, $"progress:{progress}");
            // A value of 100 or more is shown as 99%.
            if (progress > 99)
                progress = 99;
            Device.BeginInvokeOnMainThread(() =>
            {
                _progress.Text = $"Preparing memory {progress}% ...";
                // Cancel stays hidden during formatting; the next OnProgress call makes it visible
                // again.
                _cancel.IsVisible = false;
            });
        }

        void IBridgeUpdateListener.OnFinish(BridgeUpdateResult result)
        {
            Logger.Info(TAG, $"result:{result}");
            Device.BeginInvokeOnMainThread(() => OnFinishUI(result));
        }
        
        private void OnFinishUI(BridgeUpdateResult result)
        {
            Logger.Info(TAG, $"result:{result}");
            UpdateResult = result;
            // Ok only means the update ended; the actual outcome is in UpdateResult.
            PopupResult = PopupResult.Ok;
            Close();
        }

        /// <summary>
        /// A label that wraps words and is centred vertically and aligned to the start, used for
        /// every text row.
        /// </summary>
        private class MyLabel : SelmerelLabel
        {
            public MyLabel()
            {
                LineBreakMode = LineBreakMode.WordWrap;
                VerticalTextAlignment = TextAlignment.Center;
                HorizontalTextAlignment = TextAlignment.Start;
            }
        }
    }
}
