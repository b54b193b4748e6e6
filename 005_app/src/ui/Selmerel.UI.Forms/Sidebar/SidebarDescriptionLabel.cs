/*
 * A label preset for sidebar descriptions, with black word-wrapped text that is vertically centred
 * and aligned to the start.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public class SidebarDescriptionLabel : SelmerelLabel
	{
		public SidebarDescriptionLabel()
		{
			TextColor = Color.Black;
			LineBreakMode = Xamarin.Forms.LineBreakMode.WordWrap;
			VerticalTextAlignment = TextAlignment.Center;
			HorizontalTextAlignment = TextAlignment.Start;
		}
	}
}
