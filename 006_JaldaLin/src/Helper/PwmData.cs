/*
 * Holds one PWM reading. The constructor rounds frequency to two decimals and frames per second to
 * three, and static formatters print any negative value as a "---" placeholder.
 */
using JaldaLin.Strings;
using System;

namespace JaldaLin
{
    public struct PwmData
    {
        public static string FormatFps(float value)
        {
            if (value < 0)
                return "---";

            return value.ToString("0.###", Localization.CurrentCulture);
        }

        public static string FormatFreq(float value)
        {
            if (value < 0)
                return "---";

            return value.ToString("0.00", Localization.CurrentCulture);
        }

        public PwmData(bool withHighSpeed, bool highSpeed, float fps, float freq)
        {
            // HighSpeed is null when the caller has no high-speed flag, so (false, true, ...)
            // still yields null.
            _highSpeed = withHighSpeed ? highSpeed : default(bool?);
            // For example, a freq of 50.456 is stored as 50.46, which FormatFreq then prints with
            // exactly two decimals.
            freq = (float)Math.Round(freq, 2);
            fps = (float)Math.Round(fps, 3);
            Fps = fps;
            Freq = freq;
        }

        private readonly bool? _highSpeed;

        public bool? HighSpeed => _highSpeed;

        public float Fps { get; }

        public float Freq { get; }

    }
}
