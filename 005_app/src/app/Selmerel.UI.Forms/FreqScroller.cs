/*
 * A frequency scroller whose items are a window of about 200 values in 0.01 steps around a centre,
 * limited below by 200 and above by a maximum the caller gives. When the entry loses focus, typed
 * text that matches an item is selected. Otherwise the value is clamped to 200–2410, used as a new
 * centre and selected. In both cases CustomValueSelected is then raised. Text that does not parse
 * changes nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    class FreqScroller : FloatScroller
    {
        protected override string FormatString(float value)
        {
            return PwmData.FormatFreq(value);
        }

        protected override void OnEntryUnfocused(string text)
        {
            if (!EntryHelper.TryParseFloatValue(text, out var frequency))
            {
                return;
            }

            var index = Array.IndexOf(Data, frequency);
            if (index >= 0 && index < Data.Length)
            {
                SelectedValue = frequency;
            }
            else
            {
                if (frequency < 200f)
                {
                    frequency = 200f;
                }
                if (frequency > 2410f)
                {
                    frequency = 2410f;
                }

                SetFrequency(frequency, 2410f);
                SelectedValue = frequency;
            }
            CustomValueSelected?.Invoke();
        }

        public event Action CustomValueSelected;

        public void SetFrequency(float freq, float MAX)
        {
            var buffer = new List<float>();
            // The float steps accumulate rounding, so the item count, and whether freq itself
            // appears, can vary slightly. Items outside [200, MAX] are skipped; for example, freq
            // 2410 with MAX 2410 keeps only the lower half.
            for (float i = -1; i < 1; i += 0.01f)
            {
                var f = freq + i;
                if (f <= MAX && f >= 200f)
                {
                    buffer.Add(f);
                }
            }

            Data = buffer.ToArray();
        }
    }
}
