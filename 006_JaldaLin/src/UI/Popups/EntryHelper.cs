/*
 * Parses typed numbers so that either a comma or a point works as the decimal separator, by
 * turning commas into points and parsing with the invariant culture.
 */
using System;
using System.Globalization;

namespace JaldaLin
{
    public static class EntryHelper
    {
        public static bool TryParseFloatValue(string text, out float result)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Every comma changes, so "1,234.5" becomes "1.234.5" and fails; null or empty
                // text goes straight to TryParse and fails there.
                text = text.Replace(",", ".");
            }
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }

        public static bool TryParseDoubleValue(string text, out double result)
        {
            if (!string.IsNullOrEmpty(text))
            {
                text = text.Replace(",", ".");
            }
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }
    }
}
