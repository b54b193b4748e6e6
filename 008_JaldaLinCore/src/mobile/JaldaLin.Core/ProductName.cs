/*
 * Holds display names for products as public static strings. Some, such as AL7_XL_XXL and the BTB
 * names, have no matching id in ProductId, and the AX2 names include length text.
 */
namespace JaldaLin {
	public class ProductName {

		public static string AL1 = "AL1";
		public static string AL3_S = "AL3-S";
		public static string AL6 = "AL6";
		public static string AL6_S = "AL6-S";
		public static string AL6_M = "AL6-M";
		public static string AL6_L = "AL6-L";
		public static string AL3_M = "AL3-M";
		public static string AL7_L = "AL7-L";
		/// <summary>
		/// One name covering both sizes, next to the separate AL7_XL and AL7_XXL names.
		/// </summary>
		public static string AL7_XL_XXL = "AL7-XL, XXL";
		public static string AL7_XL = "AL7-XL";
		public static string AL7_XXL = "AL7-XXL";
		public static string AC4 = "AC4";

		public static string AX10 = "AX10";
		public static string AX7 = "AX7";
		public static string AX3 = "AX3";
		public static string AX1 = "AX1";
		public static string AX5 = "AX5";

		public static string TITAN = "TITAN";
		public static string HELIOS = "HELIOS";
		public static string TITAN_BTB = "TITAN-BTB";
		public static string HELIOS_BTB = "HELIOS-BTB";

		public static string HYPERION = "HYPERION";

		public static string ART3 = "ART3";

		public static string ART7 = "ART7";

		public static string FLIGHT = "F-Light 20";

		public static string NYX = "NYX Bulb";

		public static string AX2_50 = "AX2-50 Pixelbar 0.5m";
		public static string AX2_100 = "AX2-100 Pixelbar 1m";
		public static string AX2_200 = "AX2-200 Pixelbar 2m";

		public static string PB15 = "PB15";

		public static string AX9 = "AX9";

	}
}
