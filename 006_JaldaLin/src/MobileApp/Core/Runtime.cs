/*
 * Turns runtime setting codes into display text and lists the codes the app offers. Code 1 stands
 * for the maximum runtime and codes 2 to 20 stand for that many hours. UNDEFINED (-1) is not a
 * valid code but still gets display text. Two arrays give the shorter and the full set of choices.
 */
namespace JaldaLin
{
	public static class Runtime
	{
		public const int MAX = 1;
		public const int HOUR_2 = 2;
		public const int HOUR_3 = 3;
		public const int HOUR_4 = 4;
		public const int HOUR_5 = 5;
		public const int HOUR_6 = 6;
		public const int HOUR_7 = 7;
		public const int HOUR_8 = 8;
		public const int HOUR_9 = 9;
		public const int HOUR_10 = 10;
		public const int HOUR_11 = 11;
		public const int HOUR_12 = 12;
		public const int HOUR_13 = 13;
		public const int HOUR_14 = 14;
		public const int HOUR_15 = 15;
		public const int HOUR_16 = 16;
		public const int HOUR_17 = 17;
		public const int HOUR_18 = 18;
		public const int HOUR_19 = 19;
		public const int HOUR_20 = 20;

		/// <summary>
		/// Marks a runtime that is not set; IsValid rejects it and GetString shows it as a
		/// placeholder.
		/// </summary>
		public const int UNDEFINED = -1;

		/// <summary>
		/// Code 1 gives the localized "max" text, 2 to 20 give the number plus the hour suffix (5
		/// gives "5" and the suffix), and any other code, such as -1, 0 or 21, gives "--" plus the
		/// suffix.
		/// </summary>
		public static string GetString(int value)
		{
			switch(value)
			{
				case MAX:
					return Localization.Current.lights_runtime_max;
				default:
					if(value > MAX && value < 21)
					{
						return string.Format("{0}{1}", value, Localization.Current.lights_runtime_hour);
					}

					return "--" + Localization.Current.lights_runtime_hour;
			}
		}

		/// <summary>
		/// Accepts exactly the codes 1 to 20, the same range GetString renders as real values.
		/// </summary>
		public static bool IsValid(int value)
		{
			return (value == MAX) ||
				   (value == HOUR_2) ||
				   (value == HOUR_3) ||
				   (value == HOUR_4) ||
				   (value == HOUR_5) ||
				   (value == HOUR_6) ||
				   (value == HOUR_7) ||
				   (value == HOUR_8) ||
				   (value == HOUR_9) ||
				   (value == HOUR_10) ||
				   (value == HOUR_11) ||
				   (value == HOUR_12) ||
				   (value == HOUR_13) ||
				   (value == HOUR_14) ||
				   (value == HOUR_15) ||
				   (value == HOUR_16) ||
				   (value == HOUR_17) ||
				   (value == HOUR_18) ||
				   (value == HOUR_19) ||
				   (value == HOUR_20);
		}

		/// <summary>
		/// Offers only 5, 8 and 12 hours, with no "max" choice.
		/// </summary>
		public static int[] GetRuntimeValuesOld()
		{
			return new[] { HOUR_5, HOUR_8, HOUR_12 };
		}

		public static int[] GetRuntimeValuesSeamless()
		{
			return new[] { MAX, HOUR_2, HOUR_3, HOUR_4, HOUR_5, HOUR_6, HOUR_7, HOUR_8, HOUR_9, HOUR_10,
						   HOUR_11, HOUR_12, HOUR_13, HOUR_14, HOUR_15, HOUR_16, HOUR_17, HOUR_18, HOUR_19, HOUR_20 };
		}
	}
}
