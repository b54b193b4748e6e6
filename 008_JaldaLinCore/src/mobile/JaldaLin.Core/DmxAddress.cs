/*
 * Defines the 1 to 512 DMX address range, two negative sentinel values and an inclusive range
 * check.
 */
namespace JaldaLin {
	public static class DmxAddress {

		public const int Min = 1;
		public const int Max = 512;
		public const int NOT_SET_2 = -2;
		public const int UNDEFINED_1 = -1;

		public static bool IsValid (int value) {
			return value >= Min && value <= Max;
		}

	}

}
