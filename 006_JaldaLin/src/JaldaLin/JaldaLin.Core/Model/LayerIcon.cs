/*
 * Layer icons, with None as the zero default.
 */
namespace JaldaLin
{
	public enum LayerIcon
	{
		None = 0,
		Fire,
		Paparazzi
	}
}
