/*
 * Static conversions between a brightness fraction, nominally 0 to 1, and percent text or integer
 * scales.
 */
using System;

namespace JaldaLin
{
    public class BrightnessConvert
    {
        public static string ToString(double brightness)
        {
            return $"{(brightness * 100):f0}%";
        }

        public static double MultiplyByDouble(
            double brightness,
            double other)
        {
            var calculated = brightness * other;
            return calculated;
        }

        /// <summary>
        /// "50%" gives 0.5; unparsable text gives 0, and the result is capped at 1 but not floored,
        /// so "-20%" gives -0.2.
        /// </summary>
        public static double StringToDouble(string brightness)
        {
            brightness = brightness.Replace("%", string.Empty);
            double.TryParse(brightness, out var ret);
            return Math.Min(ret / 100, 1);
        }

        public static float Int100ToFloat(int brightness)
        {
            // 150 gives 1.0; negatives pass through.
            return Math.Min(brightness, 100) / 100.0f;
        }

        public static int DoubleToInt100(double brightness)
        {
            return (int) Math.Round(brightness * 100);
        }

        public static int DoubleToInt255(double brightness)
        {
            // Math.Round rounds halves to even: 0.5 × 255 = 127.5 gives 128.
            return (int) Math.Round(brightness * 255);
        }

        public static double Limit(double brightness)
        {
            return Math.Max(0, Math.Min(1, brightness));
        }
    }
}
