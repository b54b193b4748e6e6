/*
 * Shows a rebooting message while the peripheral restarts after an update, and closes on either
 * the reboot signal or a timeout. On appearing it tells BridgeService that a reboot is under way.
 * For an Esp32 bridge it then disconnects the bridge; otherwise it waits five seconds and sends
 * the reboot command through the uploader. The timeout timer is armed only after these steps.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class PeripheralRebootPopup : MessagePopup
    {
        const string TAG = "PeripheralUpdate/PeripheralRebootPopup";

        readonly SelmerelTimer _timeoutTimer;

        public PeripheralRebootPopup()
        {
            Logger.Info(TAG);

            IsModal = true;

            Title = Utils.Esp32OrBox(Localization.Current.box_update_header);
            Message = Utils.Esp32OrBox(Localization.Current.box_update_rebooting);

            // With no buttons the user cannot close the popup; only CloseOnReboot or the timer
            // ends it.
            ClearButtons();

            _timeoutTimer = new SelmerelTimer(TimeoutTimerHandler, null);
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            BridgeService.Current.OnRebooting();

            var isl08 = BridgeData.Current.IsEsp32();
            Logger.Info(TAG, $"esp32:{isl08}");

            if (isl08)
            {
                BridgeService.Current.Disconnect(false);
            }
            else
            {
                await Task.Delay(5000);

                CoreService.Current.PeripheralUploader.SendRebootCommand();
            }

            _timeoutTimer.Change(120000, -1);
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            Logger.Info(TAG);

            // AppControllerService.Rebooting = false; the live BridgeReconnector ends its reboot wait itself
        }

        public void CloseOnReboot()
        {
            Logger.Info(TAG);

            CloseWithResult(PopupResult.OK);
        }

        void TimeoutTimerHandler(object status)
        {
            Logger.Info(TAG);

            // The timer callback is moved to the main thread before closing. A timeout closes with
            // None, while CloseOnReboot gives OK, and both paths stop the timer first.
            Device.BeginInvokeOnMainThread(() => CloseWithResult(PopupResult.None));
        }

        void CloseWithResult(PopupResult pr)
        {
            Logger.Info(TAG, $"pr:{pr}");

            _timeoutTimer.Stop();

            PopupResult = pr;
            Close();
        }
    }
}
