/*
 * Shows a popup that changes a light's master PIN. It collects the current PIN, the new PIN and a
 * confirmation, checks them, and sends both PINs in one BoxCommand addressed by the uuid. It then
 * waits for either a matching ack, through the nested observer, or a 3-second timer. Both
 * callbacks hand their work to the main thread, and both end in OnFinishedPinChange, which stops
 * the timer, unregisters the observer and unlocks input. Only a successful ack closes the popup
 * with Ok; a failed result or a timeout keeps it open and shows a message.
 */
using System;
using System.Threading;
using Selmerel.Core;
using CoreAckReceiver;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightMasterPinPopup : EntryPopup
    {
        /// <summary>
        /// Assigned to each PIN entry's IsPassword, so all three entries show their digits as plain
        /// text.
        /// </summary>
        const bool IsPassword = false;

        readonly MasterPinEntry _oldPinEntry;
        readonly MasterPinEntry _newPinEntry;
        readonly MasterPinEntry _newConfirmPinEntry;
        readonly Label _resultLabel;

        readonly Button _ok;

        readonly long _uuid;
        readonly IAckObserver _observer;
        /// <summary>
        /// Non-null only while a request is pending; OnFinishedPinChange stops it and clears it.
        /// </summary>
        Timer _timeoutTimer;

        class LightMasterPinAckObserver : IAckObserver
        {
            readonly LightMasterPinPopup _popup;

            public LightMasterPinAckObserver(LightMasterPinPopup popup)
            {
                _popup = popup;
            }

            void IAckObserver.OnAckReceived(AckData ack)
            {
                // Only master-PIN update acks are handled, and an ack whose rssi equals 127 is
                // ignored. A Result1 of zero or below counts as a failure.
                if (ack.rssi != 127 && ack.ackType == ACKType.AT_LIGHTS_UPDATE_MASTERPIN)
                {
                    bool failed = ((ACK_CMD_RESULT_200) ack.payload).Result1 <= 0;
                    _popup.OnPinChanged(failed);
                }
            }
        }

        public LightMasterPinPopup(long uuid)
        {
            _uuid = uuid;

            Title = Localization.Current.lights_change_master_pin_headline;

            var stack = new StackLayout();

            var descpInfoLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_change_master_pin_text,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            stack.Children.Add(descpInfoLabel);

            var currentPinLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_current_master_pin,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap
            };
            stack.Children.Add(currentPinLabel);

            _oldPinEntry = new MasterPinEntry(null) { IsPassword = IsPassword };
            stack.Children.Add(_oldPinEntry);

            var newPinLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_new_master_pin,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap
            };
            stack.Children.Add(newPinLabel);

            _newPinEntry = new MasterPinEntry(null) { IsPassword = IsPassword };
            stack.Children.Add(_newPinEntry);

            var newConfirmPinLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_new_master_pin_confirm,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap
            };
            stack.Children.Add(newConfirmPinLabel);

            _newConfirmPinEntry = new MasterPinEntry(null) { IsPassword = IsPassword };
            stack.Children.Add(_newConfirmPinEntry);

            _resultLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_new_master_pin_confirm,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                IsVisible = false
            };
            stack.Children.Add(_resultLabel);

            Content = stack;

            AddButton(Localization.Current.general_cancel, CancelHandler);
            _ok = AddButton(Localization.Current.general_ok, OkHandler);

            _observer = new LightMasterPinAckObserver(this);

            AddEntry(_oldPinEntry);
            AddEntry(_newPinEntry);
            AddEntry(_newConfirmPinEntry);
        }

        void OkHandler(object sender, EventArgs e)
        {
            var oldMasterPin = _oldPinEntry.Value;
            var newMasterPin = _newPinEntry.Value;
            var newConfirmMasterPin = _newConfirmPinEntry.Value;

            // If either PIN reads as 0, an alert is shown and nothing is sent. The confirmation
            // isn't checked for 0 because it has to equal the new PIN to pass the next check.
            if (oldMasterPin == 0 || newMasterPin == 0)
            {
                SelmerelNavigation.Current.DisplayAlert(Localization.Current.todo_pins_notification);
                return;
            }

            if (newMasterPin != newConfirmMasterPin)
            {
                SelmerelNavigation.Current.DisplayAlert(Localization.Current.lights_master_pin_dont_match);
                return;
            }

            // Disables OK and input while waiting, so a second request can't start before this one
            // finishes.
            _resultLabel.IsVisible = true;
            _resultLabel.Text = Localization.Current.general_please_wait;
            _ok.IsEnabled = false;
            Content.InputTransparent = true;

            // The observer is registered before the command is sent, so a quick ack isn't missed.
            AckReceiver.Current.AddObserver(_observer);

            var cmd = new BoxCommand();
            // Both PINs go into one parameter as two 8-digit lowercase hex fields; for example,
            // old 1234 and new 5678 give "000004d20000162e".
            cmd.AddParam(ParamID.LIGHT_GLOBAL_MASTERPIN, $"{oldMasterPin:x8}{newMasterPin:x8}");
            cmd.AddTarget(TargetFactory.Create(_uuid));
            CoreService.Current.SendCommand(cmd);

            // Fires once after 3000 ms because the period is infinite; if the ack arrives first,
            // OnFinishedPinChange stops this timer.
            _timeoutTimer = new Timer(TimeoutHandler, null, 3000, Timeout.Infinite);
        }

        void CancelHandler(object sender, EventArgs e)
        {
            // Tears down any pending request first, so a late ack or the timer can't act on a
            // closed popup.
            OnFinishedPinChange();
            PopupResult = PopupResult.Canceled;
            Close();
        }

        void OnPinChanged(bool failed)
        {
            // The ack callback may run off the UI thread, so the label update and close are queued
            // on the main thread.
            Device.BeginInvokeOnMainThread(() => OnPinChangedUI(failed));
        }

        void OnPinChangedUI(bool failed)
        {
            OnFinishedPinChange();

            // On failure the popup stays open so the user can fix the PINs and press OK again.
            if (failed == true)
            {
                _resultLabel.Text = Localization.Current.lights_master_pin_failed;
            }
            else
            {
                PopupResult = PopupResult.Ok;
                Close();
            }
        }

        void TimeoutHandler(object state)
        {
            // System.Threading.Timer calls back on a thread-pool thread, so the UI work is queued
            // on the main thread.
            Device.BeginInvokeOnMainThread(TimeoutHandlerUI);
        }

        void TimeoutHandlerUI()
        {
            OnFinishedPinChange();
            _resultLabel.Text = Localization.Current.general_timeout;
        }

        /// <summary>
        /// Shared teardown for success, failure, timeout and cancel. The timer is stopped only if
        /// one exists, while the observer removal and re-enabling run in every case.
        /// </summary>
        void OnFinishedPinChange()
        {
            if (_timeoutTimer != null)
            {
                _timeoutTimer.Stop();
                _timeoutTimer = null;
            }

            if (_observer != null)
            {
                AckReceiver.Current.RemoveObserver(_observer);
            }

            Content.InputTransparent = false;
            _ok.IsEnabled = true;
        }
    }
}
