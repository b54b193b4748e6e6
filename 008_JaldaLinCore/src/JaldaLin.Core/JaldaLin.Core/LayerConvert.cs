/*
 * Converts a percentage into a byte on the 0–255 scale.
 */
namespace JaldaLin
{
	public static class LayerConvert
	{
		public static byte PercentToByte(int percent)
		{
			// Scales by 255/100 and truncates toward zero, so 50 gives 127.5, stored as 127.
			var value = (byte)(percent / 100D * 255D);
			return value;
		}
	}
}
