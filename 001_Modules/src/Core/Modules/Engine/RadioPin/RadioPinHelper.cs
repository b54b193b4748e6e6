/*
 * Drives the radio pin flows. When the duplicated-pin bit is reported, it shows a choice popup on
 * the main thread, and the user can change the pin, look for the other system, or ignore the
 * warning. A static set of flags stops duplicate popups from stacking, and it keeps an ignore in
 * force until OnStart clears it. A pin change runs the move-lights popup before the app's stored
 * pin is switched, then re-reads acks and restarts discovery.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;

namespace JaldaLin
{
    public static class RadioPinHelper
    {
        /// <summary>
        /// Busy is set while a duplicate-popup flow runs, and Ignore stays set after the user
        /// chooses to ignore. Any set flag stops new duplicate popups.
        /// </summary>
        [Flags]
        private enum State
        {
            None = 0,
            Ignore = 1,
            Busy = 2,
        }

        private const string TAG = "CoreService/RadioPinHelper";

        private static State _state;

        static RadioPinHelper()
        {
            Logger.Info(TAG);
            _state = State.None;
        }

        /// <summary>
        /// Clears only Ignore, so a later duplicate report can show the popup again. Busy is left
        /// as it is.
        /// </summary>
        public static void OnStart()
        {
            Logger.Info(TAG, $"_state:{_state}");
            _state &= ~State.Ignore;
        }

        /// <summary>
        /// Only a true bit12 leads to the popup, and the popup is posted to the main thread because
        /// it shows UI.
        /// </summary>
        public static void OnInfo(bool bit12)
        {
            Logger.Info(TAG, $"bit12:{bit12}");
            if (!bit12)
                return;

            Device.BeginInvokeOnMainThread(OnInfoDuplicatedPin);
        }

        /// <summary>
        /// This method is async void, so every failure is caught here. The finally block clears
        /// Busy on every path, while an Ignore set inside stays set.
        /// </summary>
        private static async void OnInfoDuplicatedPin()
        {
            Logger.Info(TAG);

            if (_state != State.None)
                return;

            try
            {
                _state |= State.Busy;

                var popup = new DuplicatedRadioPinPopup();
                var res = await SelmerelNavigation.Current.ShowPopup(popup);
                if (res != PopupResult.Ok)
                    return;

                var action = popup.Result;
                Logger.Info(TAG, $"result:{action}");

                if (action == DuplicatedRadioPinPopup.Results.Option1)
                {
                    // Passing false forces the lights to move to the new pin without asking, and a
                    // changed pin triggers a data reload.
                    var changed = await ShowRadioPinPopup(false);
                    Logger.Info(TAG, $"changed:{changed}");
                    if (changed)
                    {
                        SelmerelMessaging.Current.Send(new Messages.ReloadData());
                    }
                }
                else if (action == DuplicatedRadioPinPopup.Results.Option2)
                {
                    const string msg = "In order to find the other BTB, you need a light with built in screen. First, make sure that light is paired to your app (it does not matter if you cannot control it or see it in the list). App will turn off the RF transmitter of your BTB and disconnect now. Wait 15 seconds. Next, go to the lights screen, open INFO and RF LINK. You will see a dBm value that changes while you are walking around. The closer this value is to 0dBm, the closer you are to the other BTB which is using your Radio Pin.";
                    await SelmerelNavigation.Current.DisplayAlert(msg);

                    // After the alert is dismissed, a no-target command with parameter 2031 set to
                    // 255 is sent, and the bridge is disconnected one second later.
                    var cmd = new BoxCommand { IsNoTargetCommand = true };
                    cmd.AddParam(2031, 255);
                    CoreService.Current.SendCommand(cmd, true, 0);
                    await Task.Delay(1000);
                    BridgeService.Current.Disconnect(true, "duplicate pin");
                }
                else if (action == DuplicatedRadioPinPopup.Results.Ignore)
                {
                    _state |= State.Ignore;
                }
                else
                {
                    Debugger.Break();
                }
            }
            catch (Exception)
            {
                Debugger.Break();
                // ignore
            }
            finally
            {
                _state &= ~State.Busy;
                Logger.Info(TAG, "finnaly");
            }
        }

        private static async Task ShowMoveLightsPopup(int pin)
        {
            Logger.Info(TAG, $"pin:{pin}");

            var popup = new RadioPinMoveLightsPopup(pin);
            await SelmerelNavigation.Current.ShowPopup(popup);
        }

        public static async Task ShowPairLightsPopup()
        {
            // The ack receiver stays stopped for the whole popup. It is restarted only after
            // transmit has been stopped, whatever the popup result.
            AckReceiver.Current.Stop();
            var popup = new RadioPinPairLightsPopup();
            await SelmerelNavigation.Current.ShowPopup(popup);

            CoreService.Current.StopTransmit(true, 0);
            AckReceiver.Current.Start();
        }

        /// <summary>
        /// Returns true only when the user confirms a pin that differs from the stored one. Cancel,
        /// or the same pin, returns false before anything else is touched.
        /// </summary>
        public static async Task<bool> ShowRadioPinPopup(bool sidebar = true)
        {
            var pin = SelmerelPref.sp_radiopin;

            Logger.Info(TAG, $"sidebar:{sidebar}, pin:{pin}");

            var popup = new RadioPinPopup(pin, sidebar);
            var res = await SelmerelNavigation.Current.ShowPopup(popup);

            if (res != PopupResult.Ok)
                return false;

            if (pin == popup.Pin)
                return false;

            AckReceiver.Current.Stop();

            bool moveLights = false;

            bool anyLights = DataService.Instance.GetLightsWithoutCurrentBridge().Count() != 0;
            bool connected = BridgeData.Current.IsConnected;
            bool anyLightsAndConnected = anyLights && connected;

            Logger.Info(TAG, $"anyLights:{anyLights}, connected:{connected}, anyLightsAndConnected:{anyLightsAndConnected}");

            // From the sidebar, the user must confirm twice, and is asked only when lights exist
            // and the bridge is connected; otherwise moveLights stays false. Without the sidebar,
            // as in the duplicate-pin flow, moveLights is always true.
            if (sidebar)
            {
                if (anyLightsAndConnected)
                {
                    moveLights = await SelmerelNavigation.Current.DisplayConfirmationAlert(LocalizationTodo.TODO("You are changing the RadioPin.\nDo you want to update your paired lights with the new RadioPin?"));
                    if (moveLights)
                        moveLights = await SelmerelNavigation.Current.DisplayConfirmationAlert(Localization.Current.general_confirmation);
                }
            }
            else
            {
                moveLights = true;
            }

            pin = popup.Pin;

            Logger.Info(TAG, $"moveLights:{moveLights}, pin:{pin}");

            // The move popup sends the new pin to the lights before SetRadioPin_FromPopup changes
            // the app's stored pin.
            if (moveLights && anyLightsAndConnected)
            {
                await ShowMoveLightsPopup(pin);
            }

            CoreService.Current.SetRadioPin_FromPopup(pin);
            BridgeService.Current.UpdateCurrentBridgeRadioPin(pin);

            // Lights that are not moved are deleted locally. When connected, they are deleted
            // again after the pin command, and a delete-all command is sent as well.
            if (!moveLights)
                DataService.Instance.DeleteAllLights();

            // The acks for the radio pin command are read before any delete. After that, transmit
            // is stopped, the ack receiver is restarted and a discovery command is sent.
            if (connected)
            {
                CoreService.Current.SendRadioPinCommand();
                await AckReceiver.Current.JustReadAcks();

                if (!moveLights)
                {
                    DataService.Instance.DeleteAllLights();
                    CoreService.Current.SendDeleteAllLightsCommand();
                }

                CoreService.Current.StopTransmit(true, 0);
                AckReceiver.Current.Start();
                CoreService.Current.SendDiscoveryCommand(1);
            }

            if (moveLights && anyLightsAndConnected)
            {
                const string msg = "Your lights should now be on the new pin. If you lost connection to some of your lights already, please pair them now again to the app";
                await SelmerelNavigation.Current.DisplayAlert(LocalizationTodo.TODO(msg));
            }

            return true;
        }
    }
}
