/*
 * A base stack for sidebar content that is vertical and fills the width, with the shared spacing
 * between children and above and below them.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public class SidebarVerticalStackLayout : StackLayout
	{
		protected SidebarVerticalStackLayout()
		{
			Orientation = StackOrientation.Vertical;
			Padding = new Thickness(0, SelmerelSizes.Spacing);
			Spacing = SelmerelSizes.Spacing;
			HorizontalOptions = LayoutOptions.FillAndExpand;
		}
	}
}
