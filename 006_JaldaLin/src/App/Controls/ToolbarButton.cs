using Xamarin.Forms;

namespace JaldaLin
{
	public class ToolbarButton : SelmerelImageButton
	{
		public ToolbarButton(string image) : base(image)
		{
			BackgroundColor = App.Colors.DefaultBackgroundColor;
			WidthRequest = App.Sizes.StandardHeight;
			HeightRequest = App.Sizes.StandardHeight;
		}
	}
}
