using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Base of the drawn sliders of the colour editor (GradientSlider): a slider from 0 to Maximum under the
    /// drawing that subclasses add; ValueChanged and DoubleTapped come from the user's moves and taps, a Value
    /// set by code only moves the drawing (UpdateControls).
    /// </summary>
    public class BaseSlider : Grid
    {
        private const String TAG = "BaseSlider";

        protected readonly double _height = SelmerelSizes.StandardHeight;
        protected readonly double _pickerWidth = SelmerelSizes.StandardHeight / 4;
        protected readonly double _borderWidth = 1;

        private readonly CustomSlider _slider;

        public event EventHandler<double> ValueChanged;
        public event Action DoubleTapped;

        public double Maximum
        {
            get => _slider.Maximum;
            set => _slider.Maximum = value;
        }

        public double Value
        {
            get => _slider.Value;
            set
            {
                _slider.Value = value;
                UpdateControls();
            }
        }

        public BaseSlider()
        {
            HeightRequest = _height;
            _slider = new CustomSlider { Minimum = 0 };
            _slider.ValueChanged += SliderValueChangedHandler;
            _slider.DoubleTapped += () => DoubleTapped?.Invoke();
            Children.Add(_slider);
        }

        public virtual void UpdateMainColor(Color color)
        {
        }

        protected virtual void UpdateControls()
        {
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            UpdateControls();
        }

        private void SliderValueChangedHandler(object sender, double value)
        {
            Logger.Info(TAG, $"value {value}");
            UpdateControls();
            ValueChanged?.Invoke(this, value);
        }
    }
}
