/*
 * Converts speeds between an 8-bit value and a 16-bit count of hundredths of a second, and formats
 * the 16-bit value as minutes, seconds and hundredths.
 */
using System;

namespace JaldaLin {
	public static class SpeedConvert {

		/// <summary>
		/// Example: 12345 gives 2 minutes, 3 seconds and 45 hundredths.
		/// </summary>
		public static string ToStringFrom16Bit (int speed16bit) {
			var minutes = speed16bit / 6000;
			var seconds = (speed16bit % 6000) / 100;
			var hundredth = (speed16bit % 6000) % 100;
			return string.Format ("{0:d01}{1} {2:d02}.{3:d02}{4}", minutes, Localization.Current.general_time_minute_short, seconds, hundredth, Localization.Current.general_time_second_short);
		}

		public static int To16BitFromSeconds (double seconds) {
			return (int)(seconds * 100);
		}

		/// <summary>
		/// The input is inverted first, so 0 maps to 0 and a higher input gives a shorter time. For
		/// example, 200 becomes 56, which falls in the second band and is returned as 56.
		/// </summary>
		public static int To16bit (double speed8bit) {
			double value = 0;
			speed8bit = 256 - speed8bit;
			if (speed8bit == 256) {
				return 0;
			} else if (speed8bit <= 10) {
				value = value + 9;
			} else if (speed8bit <= 100) {
				value = speed8bit;
			} else if (speed8bit <= 200) {
				var value_i = (speed8bit - 100) * 10 + 100;
				var value_e = value_i % 10;
				value = value_i - value_e;
			} else {
				value = (Math.Round (speed8bit, 1) - 200) * 1000 + 1100;
			}
			return (int)Math.Round (value);
		}

		/// <summary>
		/// Reverses To16bit band by band: 0 gives 1, and 56 gives 200. Above 1100, the result can
		/// carry one decimal place.
		/// </summary>
		public static double To8bit (int speed16bit) {
			double value;
			if (speed16bit == 0) {
				value = 1;
			} else if (speed16bit <= 100) {
				value = 256 - speed16bit;
			} else if (speed16bit <= 1100) {
				value = 256 - (speed16bit / 10 + 90);
			} else {
				value = 256f - ((speed16bit - 1100) / 1000f + 200f);
			}
			return Math.Round (value, 1);
		}

	}
}
