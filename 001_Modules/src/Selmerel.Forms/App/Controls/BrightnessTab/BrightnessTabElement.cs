/*
 * Binds one brightness row either to the master brightness, when no target is given, or to one
 * target's submaster. Slider moves are rounded and passed back through IBrightnessTab.SendValue. A
 * double tap opens a percentage popup whose result is written into the slider. Lock state is
 * stored either in a preference or on the target through DataService, and it disables the slider.
 * The nested Flasher uses a threading timer to send flash pulses while the flash button is held
 * and a short run of release pulses after it is let go.
 */
using System;
using System.Threading;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BrightnessTabElement
    {
        /// <summary>
        /// The title is cut to this many characters, 8 on phones and 12 otherwise.
        /// </summary>
        private readonly int MAX_TITLE_LENGTH = SystemInfo.Current.IsPhone ? 8 : 12;

        private readonly BrightnessTabControl _control;
        private readonly IBrightnessTab _tab;
        private readonly ITarget _target;
        private readonly Flasher _flasher;

        private bool _isLocked;
        private readonly string _text;

        public View Slider
        {
            get { return _control.Slider; }
        }

        public BrightnessTabElement(int elementIndex, IBrightnessTab tab, ITarget target = null)
        {
            _tab = tab;
            _target = target;
            _flasher = new Flasher(this);

            var name = _target?.Name ?? Localization.Current.brightness_master;
            // For example, on a phone a 10-character name keeps its first 8 characters and gains
            // "..." at the end.
            if (name.Length > MAX_TITLE_LENGTH)
            {
                name = name.Substring(0, MAX_TITLE_LENGTH) + "...";
            }
            _text = name;

            var value = MasterBrightnessHelper.GetMasterOrSubmaster(_target);
            // The master row takes its lock from the master_locked preference and a target row
            // from the target itself.
            _isLocked = _target?.IsLocked ?? SelmerelPref.master_locked;

            _control = new BrightnessTabControl();
            // The value is assigned before ValueChanged is subscribed, so this initial value does
            // not reach SliderChangedHandler and is not sent back.
            _control.Slider.Value = value;
            _control.Slider.ValueChanged += SliderChangedHandler;
            _control.Slider.DoubleTapped += SliderDoubleTapHandler;
            _control.LockButton.Clicked += LockButtonClickedHandler;
            _control.FlashButton.Touched += FlashButtonTouchedHandler;

            // The tab places this row's controls at row elementIndex of its grid.
            _tab.AddElementControls(elementIndex, _control);

            UpdateLabel();
            // The lock state is applied through a call posted to the main thread's queue rather
            // than during construction.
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
            // Rounds to two decimals before sending, so a slider value of 0.456 is sent as 0.46.
            var value = (float) Math.Round(_control.Slider.Value, 2);
            return value;
        }

        private void UpdateLabel()
        {
            // The P0 format shows the fraction as a whole percentage in the current culture, so
            // 0.46 displays as 46 percent under the title.
            _control.Label.Text = $"{_text}\n{_control.Slider.Value:P0}";
        }

        private void SliderChangedHandler(object sender, double e)
        {
            // Any slider change cancels a flash or release that is in progress.
            _flasher.Stop();
            SaveValue();
        }

        private async void SliderDoubleTapHandler()
        {
            var sliderValue = _control.Slider.Value;
            // The popup works in whole percent, so a slider value of 0.456 opens as 46.
            var popupValue = (int) Math.Round(sliderValue * 100);
            try
            {
                var popup = new PercentageValueEntryPopup(popupValue)
                {
                    Title = _control.Label.Text
                };
                var result = await SelmerelNavigation.Current.ShowPopup(popup);
                if (result != PopupResult.Ok)
                {
                    return;
                }

                // A popup result of 75 becomes a slider value of 0.75. Cancelled popups return
                // earlier and leave the slider as it was.
                _control.Slider.ValueFromUser = popup.PopupValue / 100.0;
                UpdateLabel();
            }
            catch (Exception e)
            {
                // Failures are reported together with both values for diagnosis.
                Tiamat.ShitHappens(e, $"{nameof(sliderValue)}={sliderValue}, {nameof(popupValue)}={popupValue}");
            }
        }

        private void LockButtonClickedHandler()
        {
            SetLocked(!_isLocked);
        }

        /// <summary>
        /// For the master row the lock persists in a preference. For a target row it is stored on
        /// the target and saved through DataService. Both paths then refresh the button and the
        /// slider.
        /// </summary>
        private void SetLocked(bool isLocked)
        {
            _isLocked = isLocked;

            if (_target == null)
            {
                SelmerelPref.master_locked = _isLocked;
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
                _flasher.Flash();
            else
                _flasher.Release();
        }

        /// <summary>
        /// Forwards the flash state for this row's target to MasterBrightnessHelper. A null target
        /// addresses the master.
        /// </summary>
        private void OnFlash(bool flashing)
        {
            MasterBrightnessHelper.SetMasterOrSubMaster(_target, -1f, flashing);
        }

        /// <summary>
        /// Holds the flash state machine. Flash enters Flashing. Release moves Flashing to
        /// Releasing. Stop returns to Stopped from any state. The timer callback reads the state on
        /// each tick.
        /// </summary>
        private class Flasher
        {
            private readonly BrightnessTabElement _element;
            private readonly Timer _timer;
            private State _state;
            private int _counter;

            public Flasher(BrightnessTabElement element)
            {
                _element = element;
                // The timer is created without a schedule and does not tick until Flash calls
                // Change.
                _timer = new Timer(OnTimer);
                _state = State.Stopped;
            }

            public void Flash()
            {
                _state = State.Flashing;
                // Starts ticking immediately and then every 300 ms. Pressing again during
                // Releasing switches back to Flashing.
                _timer.Change(0, 300);
            }

            public void Release()
            {
                // A release that arrives without an active flash is ignored.
                if (_state != State.Flashing)
                {
                    return;
                }

                _counter = 0;
                _state = State.Releasing;
            }

            public void Stop()
            {
                if (_state == State.Stopped)
                {
                    return;
                }

                _state = State.Stopped;
                _timer.Stop();
            }

            /// <summary>
            /// System.Threading.Timer runs this callback on a thread-pool thread. While Flashing,
            /// each tick sends true. While Releasing, the counter starts at 0, ticks 1 to 4 send
            /// false, and tick 5 stops the timer, so four release pulses go out about 300 ms apart.
            /// </summary>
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
                    {
                        Send(false);
                    }
                    else
                    {
                        Stop();
                    }
                }
            }

            private void Send(bool flashing)
            {
                _element.OnFlash(flashing);
            }

            private enum State
            {
                Stopped,
                Flashing,
                Releasing
            }
        }
    }
}
