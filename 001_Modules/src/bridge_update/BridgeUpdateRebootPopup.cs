/*
 * Modal popup shown while the bridge reboots after an update, with a spinner and a Cancel button.
 * On appearing it tells BridgeService about the reboot. Non-ESP32 bridges are then sent a reboot
 * command between two delays, and ESP32 bridges are disconnected unless the Android/5.14.0
 * condition holds. After that it arms a two-minute timer. The timer closes the popup with Ok and
 * Cancel closes it with UserCanceled. Both go through CloseWithResult, which sets _closed, so a
 * close during the awaited delays keeps the timer from being armed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Selmerel.Core;
using Xamarin.Essentials;
using Xamarin.Forms;
using Timer = System.Threading.Timer;

namespace JaldaLin
{
    public class BridgeUpdateRebootPopup : SelmerelPopup
    {
        private const string TAG = "BridgeUpdate/BridgeUpdateRebootPopup";
        private readonly Timer _timeoutTimer;
        /// <summary>
        /// Set when the popup closes; checked after the awaits in OnAppearing.
        /// </summary>
        private bool _closed;

        public BridgeUpdateRebootPopup()
        {
            Logger.Info(TAG);
            IsModal = true;
            Title = Localization.Current.bridge_update_header;
            var layout = new StackLayout();
            var loader = new ActivityIndicator
            {
                Color = Colors.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true
            };
            layout.Children.Add(loader);
            var label = new SelmerelLabel {Text = Localization.Current.bridge_update_rebooting, Margin = 4, LineBreakMode = LineBreakMode.WordWrap};
            layout.Children.Add(label);
            Content = layout;

            // Created unarmed; OnAppearing starts it.
            _timeoutTimer = new Timer(TimeoutTimerHandler);
            AddButton(Localization.Current.general_cancel, CancelHandler);
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();
            bool isAndroid = SystemInfo.Current.IsAndroid;
            var brData = BridgeData.Current;
            bool isEsp32 = brData.IsEsp32();
            var version = brData.FirmwareVersion;
            // ESP32 bridges on Android that pass the 5.14.0 version check skip the explicit
            // disconnect below.
            bool doDisconnect = isEsp32 && isAndroid && brData.CheckFirmwareVersion_5_14_0();
            Logger.Info(TAG, $"droid:{isAndroid}, esp32:{isEsp32}, version:{version}, doDisconnect:{doDisconnect}");
            BridgeService.Current.OnRebooting();
            
            if (!isEsp32)
            {
                // Waits 5 s before sending the reboot command and 1 s after it, so the timeout is
                // armed 6 s after the popup appears.
                await Task.Delay(5000);
                CoreService.Current.SendRebootCommand();
                await Task.Delay(1000);
            }
            else if (!doDisconnect)
            {
                Logger.Info(TAG, $"Disconnect(reboot)...");
                BridgeService.Current.Disconnect(false, "reboot");
            }
            
            // If the popup was cancelled during the delays, the timer must not be armed and
            // PopupResult must not be overwritten.
            if (_closed)
                return;
            // One-shot: fires once after 120000 ms (two minutes) and does not repeat.
            SystemThreadingTimerExtensions.Change(_timeoutTimer, 120000, Timeout.Infinite);
            DeviceDisplay.KeepScreenOn = true;
            // Default result if the popup closes some other way; CloseWithResult overwrites it.
            PopupResult = PopupResult.Cancel;
        }

        public override void OnDisappearing()
        {
            Logger.Info(TAG);
            DeviceDisplay.KeepScreenOn = SelmerelPref.screen_keepalive;
            base.OnDisappearing();
        }

        private void TimeoutTimerHandler(object status)
        {
            Logger.Info(TAG);
            // System.Threading.Timer callbacks run on a thread-pool thread, so the close is posted
            // to the main thread.
            SelmerelMainThread.BeginInvokeOnMainThread(() => CloseWithResult(PopupResult.Ok));
        }

        private void CancelHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);
            CloseWithResult(PopupResult.UserCanceled);
        }

        private void CloseWithResult(PopupResult pr)
        {
            Logger.Info(TAG, $"pr:{pr}");
            // Marked closed first, so an OnAppearing continuation that is still pending returns
            // early.
            _closed = true;
            _timeoutTimer.Stop();
            PopupResult = pr;
            Close();
        }
    }
}
