/*
 * Asks for the current master PIN and a new one, sends the change to the light identified by the
 * given uuid, and waits for the light's answer. Pressing OK sends the command, locks input,
 * registers the ack listener and starts a timeout timer. An ACK200 or the timeout may arrive off
 * the main thread and is moved onto it. Every end path runs OnFinishedPinChange, which stops the
 * timer, removes the listener and unlocks input. Only a successful ack or Cancel closes the popup;
 * failure and timeout leave it open with a message so the user can try again.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightMasterPinPopup : SelmerelPopup
    {
        public LightMasterPinPopup(long uuid)
        {
            _uuid = uuid;

            Title = Localization.Current.lights_change_master_pin_headline;

            var stack = new StackLayout();

            SelmerelLabel infoLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_change_master_pin_text,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White
            };
            stack.Children.Add(infoLabel);

            SelmerelLabel oldPinLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_current_master_pin,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White
            };
            stack.Children.Add(oldPinLabel);

            _oldPinEntry = new SelmerelEntry
            {
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                Keyboard = Keyboard.Numeric,
                IsPassword = true,
                SelectAllOnFocus = true
            };
            _oldPinEntry.TextChanged += PinTextChangedHandler;
            stack.Children.Add(_oldPinEntry);

            SelmerelLabel newPinLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_new_master_pin,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White
            };
            stack.Children.Add(newPinLabel);

            _newPinEntry = new SelmerelEntry
            {
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                Keyboard = Keyboard.Numeric,
                IsPassword = true,
                SelectAllOnFocus = true
            };
            _newPinEntry.TextChanged += PinTextChangedHandler;
            stack.Children.Add(_newPinEntry);

            SelmerelLabel confirmPinLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_new_master_pin_confirm,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White
            };
            stack.Children.Add(confirmPinLabel);

            _newConfirmPinEntry = new SelmerelEntry
            {
                BackgroundColor = Color.Transparent,
                TextColor = Color.White,
                Keyboard = Keyboard.Numeric,
                IsPassword = true,
                SelectAllOnFocus = true
            };
            _newConfirmPinEntry.TextChanged += PinTextChangedHandler;
            stack.Children.Add(_newConfirmPinEntry);

            // Hidden until OK is pressed, after which it shows the progress, failure or timeout
            // text.
            _resultLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_new_master_pin_confirm,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.White,
                IsVisible = false
            };
            stack.Children.Add(_resultLabel);

            Content = stack;
            AddButton(Localization.Current.general_cancel, CancelHandler);
            _ok = AddButton(Localization.Current.general_ok, OkHandler);

            // Created once here, but registered with AckReceiver only while a change is pending.
            _listener = new LightMasterPinAckReceiverListener(this);
        }

        private void OkHandler(object sender, EventArgs e)
        {
            // A field that fails to parse, such as an empty one, yields 0. So two empty new-PIN
            // fields match and send a PIN of 0.
            int.TryParse(_oldPinEntry.Text, out var oldPin);
            int.TryParse(_newPinEntry.Text, out var newPin);
            int.TryParse(_newConfirmPinEntry.Text, out var newConfirmPin);
            if (newPin != newConfirmPin)
            {
                App.CurrentPage.DisplayAlert(Localization.Current.lights_master_pin_dont_match);
                return;
            }

            // Input stays locked and OK disabled until OnFinishedPinChange runs, so a second
            // command cannot be sent while one is pending.
            _resultLabel.IsVisible = true;
            _resultLabel.Text = Localization.Current.general_please_wait;
            _ok.IsEnabled = false;
            Content.InputTransparent = true;

            // The listener is added before the command is sent, so an answer that arrives quickly
            // is not missed.
            AckReceiver.AddListener(_listener);
            LightCommandHelper.SendChangeMasterPinCommand(_uuid, oldPin, newPin);
            _timeoutTimer = new SelmerelTimer(TimeoutHandler, 3000, -1);
        }

        private void CancelHandler(object sender, EventArgs e)
        {
            // Cleanup comes first so that no pending timeout or ack reaches the closed popup.
            OnFinishedPinChange();
            PopupResult = PopupResult.Cancel;
            Close();
        }

        private void OnPinChanged(bool failed)
        {
            // Called from the ack listener, which may run off the main thread, so the UI changes
            // are marshalled onto the main thread.
            Device.BeginInvokeOnMainThread(() => OnPinChangedUI(failed));
        }

        private void OnPinChangedUI(bool failed)
        {
            OnFinishedPinChange();
            // On failure the popup stays open with the failure text and OK re-enabled, so the PINs
            // can be corrected and sent again.
            if (failed)
            {
                _resultLabel.Text = Localization.Current.lights_master_pin_failed;
                return;
            }

            PopupResult = PopupResult.OK;
            Close();
        }

        private void TimeoutHandler(object state)
        {
            // This is the timer callback; like acks, it is moved to the main thread before it
            // touches the UI.
            Device.BeginInvokeOnMainThread(TimeoutHandlerUI);
        }

        private void TimeoutHandlerUI()
        {
            OnFinishedPinChange();
            _resultLabel.Text = Localization.Current.general_timeout;
        }

        private void OnFinishedPinChange()
        {
            // Nulling the timer makes repeated calls harmless, for example Cancel after a timeout
            // has already cleaned up.
            if (_timeoutTimer != null)
            {
                _timeoutTimer.Stop();
                _timeoutTimer = null;
            }

            if (_listener != null)
            {
                AckReceiver.RemoveListener(_listener);
            }

            Content.InputTransparent = false;
            _ok.IsEnabled = true;
        }

        private void PinTextChangedHandler(object sender, TextChangedEventArgs args)
        {
            if (!(sender is SelmerelEntry entry)) { return; }
            if (string.IsNullOrEmpty(entry.Text)) { return; }

            // Empty text is let through above. Otherwise the edit is undone when the text is
            // longer than 8 characters, is not an int, or is negative: "123456789" and "-5"
            // revert, while "12345678" stays. Restoring the old text raises TextChanged again, but
            // that text already passed the check, so it is kept.
            if (args.NewTextValue.Length > 8 || !int.TryParse(entry.Text, out var newPin) || newPin < 0)
            {
                entry.Text = args.OldTextValue;
            }
        }

        /// <summary>
        /// Identifies the light that the change command is sent to.
        /// </summary>
        private readonly long _uuid;
        private readonly IAckReceiverListener _listener;
        private readonly SelmerelEntry _oldPinEntry;
        private readonly SelmerelEntry _newPinEntry;
        private readonly SelmerelEntry _newConfirmPinEntry;
        private readonly Label _resultLabel;
        private readonly Button _ok;
        private SelmerelTimer _timeoutTimer;

        /// <summary>
        /// Passes AckReceiver callbacks on to the popup; only ACK200 has an effect, and every other
        /// ack kind is ignored.
        /// </summary>
        private class LightMasterPinAckReceiverListener : IAckReceiverListener
        {
            public LightMasterPinAckReceiverListener(LightMasterPinPopup popup)
            {
                _popup = popup;
            }

            public void OnACK001(long uuid, bool isSpecial, ILight l)
            {
            }

            public void OnACK002(long uuid, bool isSpecial, string name, bool isLocked)
            {
            }

            public void OnACK015(long uuid, bool isSpecial, int token)
            {
            }

            public void OnACK016(int totalPages, int currentPage, int lightsCount, IEnumerable<long> uuids)
            {
            }

            public void OnACK200(long uuid, bool isSpecial, int command, int result1, int result2, int result3, int result4)
            {
                // A result1 of 1 or more counts as success, and 0 or below counts as failure. The
                // uuid and command arguments are not checked, so any ACK200 received while the
                // listener is registered ends the wait.
                _popup.OnPinChanged(result1 <= 0);
            }

            public void OnAckReceived(long uuid, bool isSpecial, int ackType)
            {
            }

            public void OnTimeout(long uuid, bool isSpecial)
            {
            }

            private readonly LightMasterPinPopup _popup;
        }
    }
}
