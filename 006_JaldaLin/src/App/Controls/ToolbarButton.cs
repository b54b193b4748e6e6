using Xamarin.Forms;

namespace JaldaLin
{
	public class ToolbarButton : SelmerelImageButton
	{
		public ToolbarButton(string image) : base(image)
		{
			BackgroundColor = SelmerelColors.DefaultBackgroundColor;
			WidthRequest = SelmerelSizes.StandardHeight;
			HeightRequest = SelmerelSizes.StandardHeight;
		}
	}
}
