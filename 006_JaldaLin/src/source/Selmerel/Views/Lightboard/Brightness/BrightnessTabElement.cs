/*
 * Connects a BrightnessTabControl to either the master brightness (no target) or one target's
 * submaster. Slider moves update the label and send the rounded value through the tab. The lock
 * button toggles a stored lock that disables the slider. Holding the flash button drives the
 * nested Flasher, which sends flash-on every 300 ms while held and a few flash-off sends after
 * release. Double-tapping the slider opens a popup for typing a percentage.
 */
using System;
using System.Diagnostics;
using SelmerelData;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BrightnessTabElement
    {
        private readonly BrightnessTabControl _control;
        private readonly IBrightnessTab _tab;
        private readonly ITarget _target;
        private readonly Flasher _flasher;
        private bool _isLocked;

        public View Slider => _control.Slider;

        public BrightnessTabElement(int elementIndex, IBrightnessTab tab, ITarget target = null)
        {
            _tab = tab;
            _target = target;
            // Created before the handlers are wired, because the slider and flash handlers use it.
            _flasher = new Flasher(this);

            // A null target means the master: the name comes from localization and the lock state
            // from preferences.
            var localName = _target?.Name ?? Localization.Current.brightness_master;
            var value = MasterBrightnessHelper.GetMasterOrSubmaster(_target);
            _isLocked = _target?.IsLocked ?? SelmerelPref.MasterLocked;

            _control = new BrightnessTabControl(localName);
            _control.Slider.Value = value;
            _control.Slider.ValueChanged += SliderChangedHandler;
            _control.Slider.DoubleTapped += SliderDoubleTapHandler;
            _control.LockButton.Clicked += LockButtonClickedHandler;
            _control.FlashButton.Touched += FlashButtonTouchedHandler;

            tab.AddElementControls(elementIndex, new View[]{_control});

            UpdateLabel();

            // Applies the lock state on the main thread after construction, enabling or disabling
            // the slider.
            Device.BeginInvokeOnMainThread(RefreshFromLocked);
        }

        private void SaveValue()
        {
            UpdateLabel();

            var value = SliderValue();
            _tab.SendValue(_target, value);
        }

        private float SliderValue()
        {
            // Rounds to two places; for example, 0.4567 is sent as 0.46.
            return (float)Math.Round(_control.Slider.Value, 2);
        }

        private void UpdateLabel()
        {
            // P0 shows a whole percentage, so 0.456 displays as about 46%.
            _control.Label.Detail = $"{_control.Slider.Value:P0}";
        }

        private void SliderChangedHandler(object sender, double e)
        {
            // Any slider move ends a flash in progress before the new value is sent.
            _flasher.Stop();
            SaveValue();
        }

        private async void SliderDoubleTapHandler() // href: brightness-touch-slider-numbers
        {
            var sliderValue = _control.Slider.Value;
            // For example, a slider value of 0.456 opens the popup with 46.
            var popupValue = (int) Math.Round(sliderValue * 100.0);

            try
            {
                var popup = new PercentageValueEntryPopup(popupValue)
                {
                    Title = _control.Label.Text,
                };

                var result = await popup.Show(App.CurrentPage);

                if (result != PopupResult.OK)
                    return;

                // The popup's whole percentage goes back as a fraction: 75 becomes 0.75.
                _control.Slider.ValueFromUser = popup.PopupValue / 100.0;

                UpdateLabel();
            }
            catch (Exception ex)
            {
                Tiamat.ShitHappens(ex, $"sliderValue={sliderValue}, popupValue={popupValue}");
            }
        }

        private void LockButtonClickedHandler()
        {
            SetLocked(!_isLocked);
        }

        private void SetLocked(bool isLocked)
        {
            _isLocked = isLocked;

            // The master's lock goes to preferences, while a target's lock is saved on the target
            // through DataService.
            if (_target == null)
            {
                SelmerelPref.MasterLocked = _isLocked;
            }
            else
            {
                _target.IsLocked = _isLocked;
                DataService.Instance.UpdateTarget(_target);
            }

            RefreshFromLocked();
        }

        private void RefreshFromLocked()
        {
            _control.LockButton.IsSelected = _isLocked;
            Slider.IsEnabled = !_isLocked;
        }

        private void FlashButtonTouchedHandler(bool pressed)
        {
            if (pressed)
            {
                _flasher.Flash();
            }
            else
            {
                _flasher.Release();
            }
        }

        private void OnFlash(bool flashing)
        {
            // Passes -1 along with the flash flag for the master or the target's submaster.
            MasterBrightnessHelper.SetMasterOrSubMaster(_target, -1, flashing);
        }

        /// <summary>
        /// State machine driven by one timer: Flashing sends on each tick, Releasing sends a few
        /// offs and then stops, and Stopped halts the timer.
        /// </summary>
        private class Flasher
        {
            private readonly BrightnessTabElement _element;
            private readonly SelmerelTimer _timer;
            private State _state;
            private int _counter;

            private enum State { Stopped, Flashing, Releasing }

            public Flasher(BrightnessTabElement element)
            {
                _element = element;
                _timer = new SelmerelTimer(OnTimer);
                _state = State.Stopped;
            }

            public void Flash()
            {
                _state = State.Flashing;
                // The first tick comes immediately, then one every 300 ms while held.
                _timer.Change(0, 300);
            }

            public void Release()
            {
                // A release only means something while flashing. Otherwise it breaks into an
                // attached debugger and returns.
                if (_state != State.Flashing)
                {
                    Debugger.Break();
                    return;
                }

                // The counter restarts so a release gives 4 flash-off sends: ticks 1 to 4 send
                // false and tick 5 stops, about 1.5 s in all.
                _counter = 0;
                _state = State.Releasing;
            }

            public void Stop()
            {
                // Calling Stop again is harmless, and the timer is only stopped once.
                if (_state == State.Stopped)
                    return;

                _state = State.Stopped;
                _timer.Stop();
            }

            private void OnTimer(object state)
            {
                if (_state == State.Flashing)
                {
                    Send(true);
                }
                else if (_state == State.Releasing)
                {
                    _counter++;
                    if (_counter < 5)
                        Send(false);
                    else
                        Stop();
                }
            }

            private void Send(bool flashing)
            {
                _element.OnFlash(flashing);
            }
        }
    }
}
