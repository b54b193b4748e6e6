using Xamarin.Forms;

namespace JaldaLin
{
	public partial class TemperatureIcon
	{
		// the colour the icon is drawn in (Color)
		private Color _color;
	}
}
