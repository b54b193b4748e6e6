/*
 * Shows the progress of a peripheral firmware upload and passes a user cancel on to the shared
 * uploader held by CoreService. While visible, the popup is the uploader's listener. OnAppearing
 * registers it, keeps the screen on, waits two seconds and starts the transfer, and OnDisappearing
 * unregisters it and restores the screen preference. Listener callbacks are posted to the main
 * thread before they touch labels. The popup closes only when a finish is reported, and it stores
 * the outcome in UpdateResult.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class PeripheralFirmwareUploadPopup : SelmerelPopup, IPeripheralFirmwareUploadListener, IListener
    {
        const string TAG = "PeripheralUpdate/PeripheralFirmwareUploadPopup";

        /// <summary>
        /// Read on each use, so every call goes to whichever uploader CoreService holds at that
        /// moment.
        /// </summary>
        private PeripheralFirmwareUploader Updater => CoreService.Current.PeripheralUploader;

        readonly Label _description;
        readonly Label _progress;
        readonly Label _info;
        readonly Button _cancel;

        public PeripheralFirmwareUploadPopup()
        {
            Logger.Info(TAG);

            IsModal = true;

            Title = Utils.Esp32OrBox(Localization.Current.box_update_header);

            var grid = new Grid();

            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            _description = new MyLabel() { Text = Utils.Esp32OrBox(Localization.Current.box_update_desc) };
            grid.Children.Add(_description);

            _progress = new MyLabel();
            grid.Children.Add(_progress, 0, 1);

            _info = new MyLabel();
            grid.Children.Add(_info, 0, 2);

            // Requires a prior successful Prepare on the uploader, because the info text reads the
            // prepared firmware's version.
            string info = Updater.GetCurrentUpdateInfo();
            _info.Text = info;

            Content = grid;

            _cancel = AddButton(Localization.Current.general_cancel, CancelHandler);
        }

        public override async void OnAppearing()
        {
            Logger.Info(TAG);

            base.OnAppearing();

            DeviceDisplay.KeepScreenOn = true;

            // The listener is set before Start so that callbacks from the transfer reach this
            // popup, and the two-second delay passes before the transfer begins.
            Updater.SetListener(this);

            await Task.Delay(2000);

            Updater.Start();
        }

        public override void OnDisappearing()
        {
            Logger.Info(TAG);

            // Clearing the listener pairs with SetListener(this) in OnAppearing; the uploader
            // breaks into the debugger on calls that are not paired this way.
            Updater.SetListener(null);

            DeviceDisplay.KeepScreenOn = SelmerelPref.ScreenKeepAlive;

            base.OnDisappearing();
        }

        public void CloseOnServiceDisconnected()
        {
            Logger.Info(TAG);

            Updater.Stop(PeripheralFirmwareUploadResult.Disconnected);
        }

        private void FlashFormatHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);

            Updater.DebugFlashFormat();
        }

        private void OkHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);

            OnFinishUI(PeripheralFirmwareUploadResult.Success);
        }

        private async void CancelHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);

            // The user must confirm before the stop; the popup does not close here in either case
            // and closes only through OnFinishUI.
            var ok = await SelmerelNavigation.Current.DisplayConfirmationAlert(Utils.Esp32OrBox(Localization.Current.box_update_break_message));
            Logger.Info(TAG, $"ok:{ok}");

            if (!ok)
            {
                return;
            }

            Updater.Stop(PeripheralFirmwareUploadResult.UserBreak);
        }

        void IPeripheralFirmwareUploadListener.OnProgress(int progress, int size)
        {
            Logger.Info(TAG, $"progress:{progress}, size:{size}");

            // The label update is posted to the main thread, because Xamarin.Forms views must be
            // changed there.
            Device.BeginInvokeOnMainThread(() => OnProgressUI(progress, size));
        }

        private void OnProgressUI(int progress, int size)
        {
            // For example, progress 2048 and size 8192 give "2048 <amount text> 8192 bytes
            // <transmitted text>." The cancel button reappears here after formatting hid it.
            _progress.Text = progress + " " + Localization.Current.box_update_amount + " " + size + " bytes " + Localization.Current.box_update_transmitted + ".";

            if (!_cancel.IsVisible)
            {
                _cancel.IsVisible = true;
            }
        }

        void IPeripheralFirmwareUploadListener.OnFormatting(int progress)
        {
            Logger.Info(TAG, $"progress:{progress}");

            Device.BeginInvokeOnMainThread(() => OnFormattingUI(progress));
        }

        private void OnFormattingUI(int progress)
        {
            _progress.Text = string.Format("Preparing memory {0}% ...", progress);
            // Cancel is hidden while memory is prepared and comes back with the next upload
            // progress.
            _cancel.IsVisible = false;
        }

        void IPeripheralFirmwareUploadListener.OnFinish(PeripheralFirmwareUploadResult result)
        {
            Logger.Info(TAG, $"result:{result}");

            Device.BeginInvokeOnMainThread(() => OnFinishUI(result));
        }

        void OnFinishUI(PeripheralFirmwareUploadResult result)
        {
            Logger.Info(TAG, $"result:{result}");

            // PopupResult is reset to None, so callers read the outcome from UpdateResult rather
            // than from OK or Cancel.
            UpdateResult = result;
            PopupResult = PopupResult.None;

            Close();
        }

        public PeripheralFirmwareUploadResult UpdateResult { get; private set; }

        class MyLabel : SelmerelLabel
        {
            public MyLabel()
            {
                LineBreakMode = LineBreakMode.WordWrap;
                TextColor = Color.Silver;
                VerticalTextAlignment = TextAlignment.Center;
                HorizontalTextAlignment = TextAlignment.Start;
            }
        }
    }
}
