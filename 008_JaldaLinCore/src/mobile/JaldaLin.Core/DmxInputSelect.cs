/*
 * Decodes a raw input-select value. Bit 7 (128) flags automatic selection, and the low seven bits
 * give the source. The raw value 255 is the exception: it means still detecting and is stored as
 * an unlatched automatic REMOTE. CurrentSource reports DETECTING only for that unlatched case,
 * while InputSelect reports AUTO whenever the auto flag is set.
 */
namespace JaldaLin {
	public class DmxInputSelect {
		public const int UNDEFINED = -1;
		public const int NOT_SET = -2;

		public const int XLR = 0;
		public const int SELMEREL_WIRELESS_DMX = 1;
		public const int REMOTE = 2;
		public const int STANDALONE = 3;
		public const int ARTNET = 4;
		public const int CRMX = 5;
		public const int AUTO = 8;
		public const int AUTO2 = 10;
		public const int DETECTING = 255;

		private readonly int _inputSelect;
		private readonly bool _isAuto;
		private readonly bool _isLatched;

		public static DmxInputSelect FromInputSelectRaw (int i) {
			return new DmxInputSelect (i);
		}

		public static bool IsValid (int value) {
			return value == XLR || value == SELMEREL_WIRELESS_DMX || value == REMOTE || value == STANDALONE || value == ARTNET || value == CRMX || value == AUTO || value == AUTO2 || value == DETECTING;
		}

		private DmxInputSelect (int inputSelectRaw) {
			if (inputSelectRaw == DETECTING) {
				_isAuto = true;
				_isLatched = false;
				_inputSelect = REMOTE;
			} else {
				// Example: 132 gives auto set with source 4 (ARTNET), while 5 gives CRMX without
				// auto.
				_isAuto = (inputSelectRaw & 128) > 0;
				_isLatched = true;
				_inputSelect = inputSelectRaw & 127;
			}
		}

		public int CurrentSource {
			get {
				if ((_isAuto == true) && (_isLatched == false)) {
					return DETECTING;
				}
				return _inputSelect;
			}
		}

		public int InputSelect {
			get {
				if (_isAuto) {
					return AUTO;
				}
				return _inputSelect;
			}
		}

	}
}
