using Xamarin.Forms;

namespace JaldaLin
{
	public partial class TouchLabel
	{
		/// <summary>
		/// The background the control returns to when the touch ends.
		/// </summary>
		public Color InactiveColor { get; set; } = SelmerelColors.Transparent;
	}
}
