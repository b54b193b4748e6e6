/*
 * Edits a duration as minutes and seconds, clamped to a min–max range in seconds. The private
 * constructor splits the start value with Utils and shows the minutes entry only when the maximum
 * reaches a full minute. When either entry loses focus, both fields are reset to the nearer bound
 * if the total falls outside the range, and GetSeconds clamps once more on read. CreateFor16Bit
 * builds a popup from a count of hundredths of a second.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class TimeValueEntryPopup : BaseEntryPopup
    {
        private static class Utils
        {
            public static double GetTotalSeconds(Int32 min, double sec)
            {
                return min * 60 + sec;
            }
            public static Int32 GetMinutes(double totalSeconds)
            {
                // The cast truncates totalSeconds before the integer division. For example, 123.45
                // gives 123 / 60 = 2, and GetSeconds then returns 123.45 - 120 = 3.45.
                return (Int32) totalSeconds / 60;
            }

            public static double GetSeconds(double totalSeconds)
            {
                var min = GetMinutes(totalSeconds);
                return totalSeconds - min * 60;
            }
        }

        private readonly double _min;
        private readonly double _max;
        private readonly SelmerelIntegerEntry _minutes;
        private readonly SelmerelDoubleEntry _seconds;

        public static TimeValueEntryPopup CreateFor16Bit(string title, Int32 speed16bit, double minSeconds, double maxSeconds)
        {
            // The input has 6000 units per minute and 100 per second. For example, 12345 gives 2
            // minutes and 345 / 100.0 = 3.45 s, so 123.45 s in total.
            var displaySpeedMin = speed16bit / 6000;
            var displaySpeedSec = (speed16bit % 6000) / 100.0;

            return new TimeValueEntryPopup(Utils.GetTotalSeconds(displaySpeedMin, displaySpeedSec), minSeconds, maxSeconds)
            {
                Title = title
            };
        }

        /// <summary>
        /// This reads the minutes entry even when it was never shown, relying on its preset value.
        /// An empty minutes entry throws InvalidOperationException.
        /// </summary>
        private double EntrySeconds => Utils.GetTotalSeconds(_minutes.Value.Value, _seconds.Value);

        public double GetSeconds()
        {
            return Math.Min(Math.Max(EntrySeconds, _min), _max);
        }

        private TimeValueEntryPopup(double value, double min, double max) : base(true)
        {
            _min = min;
            _max = max;
            value = Math.Round(value, 2);
            var valueMin = Utils.GetMinutes(value);
            var valueSec = Utils.GetSeconds(value);

            var maxMinutes = Utils.GetMinutes(_max);

            _minutes = new SelmerelIntegerEntry(0, maxMinutes, 0, valueMin);
            // With a maximum under 60 s, the minutes entry is created but not added, so only
            // seconds can be edited.
            if (maxMinutes > 0)
            {
                AddLabel(Localization.Current.general_time_minutes + ": ");
                AddEntry(_minutes);
            }

            AddLabel(Localization.Current.general_time_seconds + ": ");
            // Seconds may go up to 999, so a whole total can be typed in seconds alone. The range
            // is enforced by EntryUnfocusedHandler and GetSeconds.
            _seconds = AddEntry(new SelmerelDoubleEntry(0, 999, 0, valueSec));

            _minutes.Unfocused += EntryUnfocusedHandler;
            _seconds.Unfocused += EntryUnfocusedHandler;
        }

        private void EntryUnfocusedHandler(object sender, FocusEventArgs e)
        {
            // Example with max 90: 1 min 45 s is 105, which is above 90, so the fields become 1
            // and 30.
            if (EntrySeconds < _min)
            {
                _minutes.Value = Utils.GetMinutes(_min);
                _seconds.Value = Utils.GetSeconds(_min);
            }
            else if (EntrySeconds > _max)
            {
                _minutes.Value = Utils.GetMinutes(_max);
                _seconds.Value = Utils.GetSeconds(_max);
            }
        }
    }
}
