/*
 * A two-column tappable row on a dark gray background: an optional icon sits in the narrow first
 * column, and a word-wrapped label with a right arrow sits in the wider second one. Taps from a
 * TouchEffect are passed on through Clicked. Touch phases tint the row with the accent colour
 * while pressed and restore the saved colour on release, on cancel or, on Android, on movement.
 */
using Xamarin.Forms;

namespace JaldaLin
{
	public partial class FlowSetButton : Grid
	{
		public event System.Action Clicked;

		private SelmerelLabel _label;
		public string Text
		{
			get { return _label.Text; }
			set { _label.Text = value; }
		}

		private Image _icon;
		public string IconSource
		{
			set
			{
				// Without an icon (withIcon false) there is no image, so setting IconSource is
				// ignored rather than failing.
				if (_icon == null)
					return;
				_icon.Source = ResourceHelper.GetImageSource(value);
			}
		}

		public FlowSetButton(bool withIcon = true)
		{
			BackgroundColor = SelmerelColors.DarkGrayColor;
			// Star widths 1 and 3 give the first column a quarter of the row, e.g. 100 of 400
			// units.
			ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });

			_label = new SelmerelLabel
			{
				TextColor = Color.White,
				LineBreakMode = LineBreakMode.WordWrap,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			var arrow = new Image
			{
				Aspect = Aspect.AspectFill,
				Source = ResourceHelper.GetImageSource("ic_big_icon_arrow_right.png"),
				VerticalOptions = LayoutOptions.Fill,
				Margin = new Thickness(0, SelmerelSizes.Spacing),
			};
			var stackLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { _label, arrow }
			};
			if (withIcon)
			{
				_icon = new Image();
				// Added with no position, the icon goes to column 0, row 0.
				Children.Add(_icon);
			}
			var effect = new TouchEffect();
			effect.Clicked += OnClicked;
			effect.TouchAction += OnTouchAction;
			// The label-and-arrow stack goes in column 1, row 0. Without an icon, column 0 is left
			// free for subclasses such as PositionsOptionButton to fill.
			Children.Add(stackLayout, 1, 0);
			Effects.Add(effect);
		}

		private void OnClicked()
		{
			Clicked?.Invoke();
		}

		private void OnTouchAction(object sender, TouchActionEventArgs e)
		{
			switch (e.Type)
			{
				case TouchActionType.Pressed:
					// Saved on press so that release, cancel or an Android move can restore it.
					_backgroundColor = BackgroundColor;
					BackgroundColor = SelmerelColors.AccentColor;
					break;
				case TouchActionType.Released:
				case TouchActionType.Cancelled:
					BackgroundColor = _backgroundColor;
					break;
			}

			if (Device.RuntimePlatform == Device.Android && e.Type == TouchActionType.Moved)
				BackgroundColor = _backgroundColor;
		}

	}
}
