/*
 * A horizontal row of an add icon and a localized silver caption that acts as a button. A
 * TouchEffect reports the tap, which is passed on through Clicked. It also reports raw touch
 * phases, which tint the row with the accent colour while pressed and put back the earlier
 * background afterwards.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public partial class AddLightsButton : StackLayout
	{
		public event System.Action Clicked;

		public AddLightsButton()
		{
			Orientation = StackOrientation.Horizontal;
			Padding = new Thickness(10, 0);

			var icon = new Image
			{
				Source = ResourceHelper.GetImageSource("icons_add_from_lights.png"),
				WidthRequest = SelmerelSizes.Header,
				Margin = new Thickness(5)
			};
			Children.Add(icon);

			var text = new SelmerelLabel
			{
				Text = Localization.Current.targets_edit_add_lights_from_list,
				TextColor = Color.Silver,
				LineBreakMode = LineBreakMode.WordWrap,
				VerticalTextAlignment = TextAlignment.Center
			};
			Children.Add(text);

			var effect = new TouchEffect();
			effect.Clicked += ButtonClicked;
			effect.TouchAction += TouchAction;
			Effects.Add(effect);
		}

		private void ButtonClicked()
		{
			Clicked?.Invoke();
		}

		private void TouchAction(object sender, TouchActionEventArgs e)
		{
			switch (e.Type)
			{
				case TouchActionType.Pressed:
					// The current colour is saved on press so that Released or Cancelled can
					// restore it, rather than a fixed colour.
					_backgroundColor = BackgroundColor;
					BackgroundColor = SelmerelColors.AccentColor;
					break;
				case TouchActionType.Released:
				case TouchActionType.Cancelled:
					BackgroundColor = _backgroundColor;
					break;
			}

			// On Android a Moved event also restores the saved colour, so the pressed tint is
			// dropped as soon as the finger moves.
			if (Device.RuntimePlatform == Device.Android && e.Type == TouchActionType.Moved)
				BackgroundColor = _backgroundColor;
		}
	}
}
