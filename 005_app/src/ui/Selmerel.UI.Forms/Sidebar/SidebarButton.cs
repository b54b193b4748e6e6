/*
 * A text button preset to the small font size and centred vertically.
 */
namespace JaldaLin
{
	public class SidebarButton : TextButton
	{
		public SidebarButton()
		{
			FontSize = SelmerelSizes.Small;
			VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
		}
	}
}
