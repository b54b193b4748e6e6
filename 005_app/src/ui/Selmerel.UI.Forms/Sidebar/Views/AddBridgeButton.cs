/*
 * A tappable card with a caption row above an image row, both chosen from the scan flags it is
 * built with. A tap anywhere on the card raises Clicked with those same flags. The flag checks for
 * the caption and for the image follow the same order, so the two always match one another.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
	public class AddBridgeButton2 : Grid
	{
		private readonly BridgeScanFlags _flags;

		public AddBridgeButton2(BridgeScanFlags flags, bool touch = false)
		{
			AutomationId = "add_bridge_button";
			_flags = flags;
			BackgroundColor = Colors.White;
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			SelmerelTouch touchHandling;
			string text = Localization.Current.sidebar_add_asterabox;
			// The checks run in this order and the first flag that is set wins. FirmwareUpdate |
			// Bluetooth gets the light text, while Box | Bluetooth matches none of them and keeps
			// the default text.
			if (flags.HasFlag(BridgeScanFlags.FirmwareUpdate))
            {
				text = Localization.Current.sidebar_add_btb_light;
            }
			else if (flags.HasFlag(BridgeScanFlags.Wifi))
            {
				text = "Press here if you want to add an SelmerelBox by WIFI Access Point.";
            }
			else if (flags.HasFlag(BridgeScanFlags.ManualAddress))
            {
				text = "Manual network address entry for development.";
            }
			else if (flags.HasFlag(BridgeScanFlags.LunaBox))
            {
				text = "Press here if you want to add a LunaBulb PrepCase.";
            }

			// Added without a position, the label sits in row 0 above the image.
			Label label = new SelmerelLabel
			{
				Text = text,
				TextColor = Colors.Black,
				FontSize = SelmerelSizes.Small * 2,
				HorizontalOptions = LayoutOptions.Center
			};
			Children.Add(label);

			string imageFile = "btb_add_box.png";
            // Same precedence as the caption; ManualAddress reuses the Wifi image.
            if (flags.HasFlag(BridgeScanFlags.FirmwareUpdate))
            {
                imageFile = "btb_add_light.png";
            }
            else if (flags.HasFlag(BridgeScanFlags.Wifi))
            {
                imageFile = "btb_add_box_wifi.png";
            }
            else if (flags.HasFlag(BridgeScanFlags.ManualAddress))
            {
                imageFile = "btb_add_box_wifi.png";
            }
            else if (flags.HasFlag(BridgeScanFlags.LunaBox))
            {
                imageFile = "btb_add_luna_case.png";
            }
            Image image = new Image
			{
				HeightRequest = SelmerelSizes.ScreenWidth / 2,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Fill,
				Source = ResourceHelper.GetImageSource(imageFile)
			};
			this.Children_Add(image, 0, 1);

			// The handler is attached to the whole grid, so taps on the label or the image both
			// reach OnClicked. With touch set, the default touch-action handling is added as well.
			touchHandling = new SelmerelTouch().AddClickedHandler(OnClicked).Attach(this);
			if (touch)
			{
				touchHandling.WithDefaultTouchActionHandling();
			}
		}

		public event Action<BridgeScanFlags> Clicked;
		protected virtual void OnClicked()
		{
			Clicked?.Invoke(_flags);
		}
	}
}
