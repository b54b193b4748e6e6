using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// The app's slider. ValueChanged reports only the user's moves (after ValueChanging, which may cancel them);
    /// Value set by code is not reported and waits while a finger is on the slider; ValueFromUser (a value the user
    /// typed) always applies and is reported as a move.
    /// Touches give ToucheBegan/ToucheEnded, two quick taps DoubleTapped.
    /// </summary>
    public class CustomSlider : Slider
    {
        private const int DoubleTapMilliseconds = 300;

        private bool _fromCode;
        private bool _touching;
        private DateTime _lastTap = DateTime.MinValue;

        public new event EventHandler<double> ValueChanged;
        public event EventHandler<ValueChangingEventArgs> ValueChanging;
        public event Action DoubleTapped;
        public event Action ToucheBegan;
        public event Action ToucheEnded;

        public CustomSlider()
        {
            MinimumTrackColor = SelmerelColors.AccentColor;
            MaximumTrackColor = SelmerelColors.GrayColor;
            ThumbColor = SelmerelColors.White;
            base.ValueChanged += BaseValueChangedHandler;
            var touch = new TouchEffect();
            touch.TouchAction += TouchActionHandler;
            touch.Clicked += TouchClickedHandler;
            Effects.Add(touch);
        }

        public new double Value
        {
            get => base.Value;
            set
            {
                if (!_touching)
                    SetFromCode(value);
            }
        }

        public double ValueFromUser
        {
            set => base.Value = value;
        }

        private void SetFromCode(double value)
        {
            _fromCode = true;
            base.Value = value;
            _fromCode = false;
        }

        private void BaseValueChangedHandler(object sender, ValueChangedEventArgs e)
        {
            if (_fromCode)
                return;
            if (ValueChanging != null)
            {
                var args = new ValueChangingEventArgs();
                ValueChanging(this, args);
                if (args.Cancel)
                {
                    SetFromCode(e.OldValue);
                    return;
                }
            }
            ValueChanged?.Invoke(this, e.NewValue);
        }

        private void TouchActionHandler(object sender, TouchActionEventArgs e)
        {
            if (e.Type == TouchActionType.Pressed)
            {
                _touching = true;
                ToucheBegan?.Invoke();
            }
            else if (e.Type == TouchActionType.Released || e.Type == TouchActionType.Cancelled)
            {
                _touching = false;
                ToucheEnded?.Invoke();
            }
        }

        private void TouchClickedHandler()
        {
            var now = DateTime.Now;
            if ((now - _lastTap).TotalMilliseconds <= DoubleTapMilliseconds)
            {
                _lastTap = DateTime.MinValue;
                DoubleTapped?.Invoke();
            }
            else
                _lastTap = now;
        }
    }
}
