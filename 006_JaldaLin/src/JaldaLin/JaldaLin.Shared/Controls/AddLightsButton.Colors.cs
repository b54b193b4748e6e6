using Xamarin.Forms;

namespace JaldaLin
{
	public partial class AddLightsButton
	{
		// the background kept while the button shows its pressed colour
		private Color _backgroundColor;
	}
}
