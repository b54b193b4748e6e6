/*
 * Edits a duration as whole minutes plus fractional seconds and keeps it inside the caller's min
 * and max, both in seconds. The private constructor splits the starting value between the two
 * entries. When either entry loses focus, an out-of-range total snaps to the bound it crossed, and
 * GetSeconds clamps again when the value is read. CreateFor16Bit first decodes a count of
 * hundredths of a second.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class TimeValueEntryPopup : BaseEntryPopup
    {
        private readonly double _min;
        private readonly double _max;
        private readonly SelmerelIntegerEntry _minutes;
        private readonly SelmerelDoubleEntry _seconds;

        public static TimeValueEntryPopup CreateFor16Bit(string title, int speed16bit, double minSeconds, double maxSeconds)
        {
            // Example: 12345 gives 12345 / 6000 = 2 minutes and 345 / 100.0 = 3.45 seconds, which
            // is 123.45 seconds in total.
            var min = speed16bit / 6000;
            var sec = (speed16bit % 6000) / 100.0;

            var totalSeconds = Utils.GetTotalSeconds(min, sec);
            var result = new TimeValueEntryPopup(totalSeconds, minSeconds, maxSeconds) { Title = title };

            return result;
        }

        private double EntrySeconds => Utils.GetTotalSeconds(_minutes.Value, _seconds.Value);

        public double GetSeconds()
        {
            // Clamps again because the snap happens only on unfocus; with min 1 and a typed 0.5
            // that never lost focus, this still returns 1.
            return Math.Min(Math.Max(EntrySeconds, _min), _max);
        }

        private TimeValueEntryPopup(double value, double min, double max)
        {
            _min = min;
            _max = max;
            // Rounded to two decimals, so the seconds entry starts from a value like 3.45 and not
            // from a long binary fraction.
            value = Math.Round(value, 2);
            
            var totalMinutes = Utils.GetMinutes(value);
            var totalSeconds = Utils.GetSeconds(value);

            // The minutes entry is capped at the whole minutes in max. When max is under 60, the
            // entry is created but never added, so only seconds are shown and the hidden entry
            // keeps its initial value.
            var maxTotalMinutes = Utils.GetMinutes(_max);

            _minutes = new SelmerelIntegerEntry(0, maxTotalMinutes, 0, totalMinutes);

            if (maxTotalMinutes > 0)
            {
                AddLabel(Localization.Current.general_time_minutes + ": ");
                AddEntry(_minutes);
            }

            AddLabel(Localization.Current.general_time_seconds + ": ");
            // Seconds accept up to 999, so 2 minutes and 75 seconds is a valid input that means
            // 195 seconds.
            _seconds = AddEntry(new SelmerelDoubleEntry(0, 999, 0, totalSeconds));

            _minutes.Unfocused += EntryUnfocusedHandler;
            _seconds.Unfocused += EntryUnfocusedHandler;
        }

        private void EntryUnfocusedHandler(object sender, FocusEventArgs e)
        {
            // Example with min 5: a total of 3 resets the entries to 0 minutes and 5 seconds,
            // split the same way as at construction.
            if (EntrySeconds < _min)
            {
                _minutes.Value = Utils.GetMinutes(_min);
                _seconds.Value = Utils.GetSeconds(_min);
                return;
            }

            if (EntrySeconds > _max)
            {
                _minutes.Value = Utils.GetMinutes(_max);
                _seconds.Value = Utils.GetSeconds(_max);
                return;
            }
        }

        private static class Utils
        {
            public static double GetTotalSeconds(int min, double sec)
            {
                return (min * 60) + sec;
            }

            public static int GetMinutes(double totalSeconds)
            {
                // The cast applies before the division, so fractions are truncated: 125.7 becomes
                // 125, and 125 / 60 = 2.
                int min = (int)totalSeconds / 60;
                return min;
            }

            public static double GetSeconds(double totalSeconds)
            {
                var min = GetMinutes(totalSeconds);
                // Keeps the fractional part: 125.7 minus 120 gives about 5.7.
                var sec = (double)(totalSeconds - (min * 60));

                return sec;
            }
        }
    }
}
