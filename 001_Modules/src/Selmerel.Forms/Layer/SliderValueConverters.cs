/*
 * Converters that translate between raw slider positions and the values shown to users. The base
 * class holds the slider range, formats the raw number as it is and ignores edits. The percent,
 * time and speed variants map positions onto percent, duration or speed text. They also open a
 * popup whose confirmed entry is mapped back into a slider position and handed to the callback.
 */
using System;

namespace JaldaLin
{
    public class PercentSliderValueConverter : SliderValueConverter
    {
        public string ZeroReplacement { get; set; }
        public double PercentMax { get; set; } = 100;

        /// <summary>
        /// The slider always spans min to 255; only the shown percentage is scaled.
        /// </summary>
        public PercentSliderValueConverter(double min = 0)
            : base(min, 255)
        {
        }

        public override string FormatValue(double value)
        {
            if (!string.IsNullOrEmpty(ZeroReplacement) && value == 0)
                return ZeroReplacement;
            return String.Format("{0:F1}%", GetMappedValue(value));
        }

        public override async void EditValue(string title, double value, Action<double> callback)
        {
            var mappedValue = GetMappedValue(value);
            var popup = new PercentageFractionalValueEntryPopup(mappedValue, PercentMax) { Title = title };
            var result = await SelmerelNavigation.Current.ShowPopup(popup);

            if (result != PopupResult.Primary)
                return;

            // This is the inverse of GetMappedValue: with PercentMax 100, an entry of 50 gives 256
            // * 0.5 = 128, while 100 gives 256, which is clamped to 255.
            double newValue = 256 * ((double)popup.PopupValue / PercentMax);
            if (newValue > 255)
                newValue = 255;
            callback.Invoke(newValue);
        }

        /// <summary>
        /// Positions above 254 show as the full PercentMax; others scale by value/256, so 128 shows
        /// 50.0% and 254 shows 99.2%.
        /// </summary>
        private double GetMappedValue(double value)
        {
            if (value > 254)
                return PercentMax;
            return PercentMax * (value / 256d);
        }
    }
    
    public class SliderValueConverter
    {

        public double Min                   { get; private set; }
        public double Max                   { get; private set; }

        protected SliderValueConverter(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public virtual string FormatValue(double value)
        {
            return value.ToString();
        }

        public virtual void EditValue(string title, double value, Action<double> callback)
        {

        }
    }

    public class TimeSliderValueConverter : SliderValueConverter
    {
        private readonly int _min;
        private readonly int _max;

        /// <summary>
        /// min and max are in hundredths of a second, since the popup receives them divided by 100.
        /// They are spread linearly over slider positions 0 to 255.
        /// </summary>
        public TimeSliderValueConverter(int min, int max)
            : base(0, 255)
        {
            _min = min;
            _max = max;
        }

        public override string FormatValue(double value)
        {
            return SpeedConvert.ToStringFrom16Bit((int)((value / Max) * (_max - _min) + _min)) ?? "";
        }

        public override async void EditValue(string title, double value, Action<double> callback)
        {
            var newValue = (int)((value / Max) * (_max - _min) + _min);
            var popup = TimeValueEntryPopup.CreateFor16Bit(title, newValue, _min / 100d, _max / 100d);

            var result = await SelmerelNavigation.Current.ShowPopup(popup);

            if (result != PopupResult.Primary)
                return;

            var seconds = popup.GetSeconds();
            // This is the inverse of the forward mapping: with min 100 and max 1000, 5.5 seconds
            // gives (550 - 100) / 900 * 255 = 127.5.
            var finalValue = ((seconds * 100d - _min) / (_max - _min)) * Max;
            callback.Invoke(finalValue);
        }
    }

    public class SpeedSliderValueConverter : SliderValueConverter
    {
        /// <summary>
        /// Slider positions run from 1 to 254; values are converted to and from the 16-bit form for
        /// display and for the popup.
        /// </summary>
        public SpeedSliderValueConverter()
            : base(1, 254)
        {
        }

        public override string FormatValue(double value)
        {
            return SpeedConvert.ToStringFrom16Bit(SpeedConvert.To16bit(value));
        }

        public override async void EditValue(string title, double value, Action<double> callback)
        {
            var newValue = SpeedConvert.To16bit(value);
            // The popup accepts entries between 0.09 and 561 seconds.
            var popup = TimeValueEntryPopup.CreateFor16Bit(title, newValue, 0.09, 5610 / 10d);

            var result = await SelmerelNavigation.Current.ShowPopup(popup);

            if (result != PopupResult.Primary)
                return;

            newValue = SpeedConvert.To16BitFromSeconds(popup.GetSeconds());
            double newDouble = SpeedConvert.To8bit(newValue);
            callback.Invoke(newDouble);
        }
    }
}
