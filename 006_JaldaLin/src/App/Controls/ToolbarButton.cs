/*
 * Square toolbar image button sized to the standard height; the second constructor sets the
 * long-press flag after the shared setup.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public class ToolbarButton : SelmerelImageButton
	{
		public ToolbarButton(string images) : base(images)
		{
			BackgroundColor = SelmerelColors.DefaultBackgroundColor;
			WidthRequest = SelmerelSizes.StandardHeight;
			HeightRequest = SelmerelSizes.StandardHeight;
		}

		public ToolbarButton(string images, bool isLongPressable) : this(images)
		{
			IsLongPressable = isLongPressable;
		}
	}
}
