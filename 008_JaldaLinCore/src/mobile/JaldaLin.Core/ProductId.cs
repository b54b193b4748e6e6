/*
 * Lists numeric product ids and classifies a product key (an id plus a hardware revision) by
 * IsEsp32, as a box, or as a light. ProductKey is a value pair whose equality and hash use both
 * fields, so it can key a dictionary.
 */
namespace JaldaLin {
	public static class ProductId {

		public const int NONE = 0;

		public const int AL1_7 = 7;
		public const int AL3_S_9 = 9;
		public const int AL6_S_12 = 12;
		public const int AL6_M_13 = 13;
		public const int AL6_L_14 = 14;
		public const int AL3_M_15 = 15;
		public const int AL7_L_16 = 16;
		public const int AL7_XL_17 = 17;
		public const int AL7_XXL_18 = 18;
		public const int AC1_19 = 19;
		public const int AC4_22 = 22;
		public const int AX10_24 = 24;
		public const int ART6_25 = 25;
		public const int AX7_26 = 26;
		public const int AX3_27 = 27;
		public const int AX24_28 = 28;
		public const int AX1_35 = 35;
		public const int AX5_37 = 37;
		public const int TITAN1_38 = 38;
		public const int HELIOS_39 = 39;
		public const int HYPERION_45 = 45;
		public const int ART3_101 = 101;

		public const int NYX_46 = 46;

		public const int AX2_50_41 = 41;
		public const int AX2_100_40 = 40;
		public const int AX2_200_42 = 42;
		public const int PB15_47 = 47;
		public const int AX9_48 = 48;

		/// <summary>
		/// NYX, PB15 and AX9 match on any revision. TITAN1 and HELIOS match only with hardware
		/// revision 2.
		/// </summary>
		public static bool IsEsp32 (ProductKey prodKey) {
			if (prodKey.ProdId == NYX_46) {
				return true;
			}

			if (prodKey.ProdId == PB15_47) {
				return true;
			}

			if (prodKey.ProdId == TITAN1_38 && prodKey.HwRev == 2) {
				return true;
			}
			if (prodKey.ProdId == HELIOS_39 && prodKey.HwRev == 2) {
				return true;
			}

			if (prodKey.ProdId == AX9_48) {
				return true;
			}

			return false;
		}

		public static bool IsBox (ProductKey prodKey) {
			return prodKey.ProdId == ART6_25 || prodKey.ProdId == ART3_101;
		}

		/// <summary>
		/// Every non-zero id that is not one of the two box ids counts as a light, including ids
		/// not listed here.
		/// </summary>
		public static bool IsLight (ProductKey prodKey) {
			return prodKey.ProdId != NONE && !IsBox (prodKey);
		}

	}

	public struct ProductKey {

		public int ProdId {
			get;
		}

		public int HwRev {
			get;
		}

		public ProductKey (int prodId, int hwRev) {
			ProdId = prodId;
			HwRev = hwRev;
		}

		/// <summary>
		/// Id 0 with revision 0, for which IsLight returns false.
		/// </summary>
		public static ProductKey None {
			get {
				return new ProductKey (ProductId.NONE, 0);
			}
		}

		public override string ToString () {
			return string.Format ("ProductKey[ProdId:{0}, HwRev:{1}]", ProdId, HwRev);
		}

		public override bool Equals (object obj) {
			if (obj is ProductKey) {
				var other = (ProductKey)obj;
				return ProdId == other.ProdId && HwRev == other.HwRev;
			}
			return false;
		}

		/// <summary>
		/// XOR of the two ints, so equal keys hash equal. For example, (38, 2) gives 36.
		/// </summary>
		public override int GetHashCode () {
			return ProdId.GetHashCode () ^ HwRev.GetHashCode ();
		}

	}

}
