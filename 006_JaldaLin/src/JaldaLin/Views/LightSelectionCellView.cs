/*
 * Draws one light row: icon, name, connection subtitle, set names and an identify button over a
 * touch box. The bound LightSelectionCellViewModel supplies the light when the binding context
 * changes. Update then reads everything from that light, and any change of the bound TransactionId
 * repeats Update. Taps and long presses go to the view model, while the identify toggle is applied
 * to the light directly.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
	public class LightSelectionCellView : Grid
	{
		/// <summary>
		/// Bound to the context's TransactionId in InitControls; its value is never read, so a
		/// change only triggers Update.
		/// </summary>
		public static readonly BindableProperty TransactionIdProperty =
			BindableProperty.Create(
				propertyName: "TransactionId",
				returnType: typeof(int),
				declaringType: typeof(LightSelectionCellView),
				defaultValue: 0,
				defaultBindingMode: BindingMode.OneWay,
				propertyChanged: TransactionIdChanged);

		public int TransactionId
		{
			get { return (int)GetValue(TransactionIdProperty); }
			set { SetValue(TransactionIdProperty, value); }
		}

		private static void TransactionIdChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var view = bindable as LightSelectionCellView;
			// Ignores changes that arrive before a light has been taken from the binding context,
			// since Update reads _light.
			if (view._light == null) return;
			view.Update();
		}

		private LightSelectionCellViewModel _vm => BindingContext as LightSelectionCellViewModel;
		public bool IsSelectable { get; set; } = true;

		public LightSelectionCellView()
		{
			InitControls();
		}

		private ILight _light;
		private LightImageView _image;
		private Label _name;
		private Label _subtitle;
		private Label _sets;
		private SelmerelImageButton _identifyButton;
		private BoxView _touchBox;

		private void InitControls()
		{
			BackgroundColor = App.Colors.GrayColor;
			ColumnSpacing = 0;
			RowSpacing = 0;
			// Two 30-unit rows and five columns: 60 for the icon, three star columns for text and
			// 60 for the identify button.
			RowDefinitions.Add(new RowDefinition { Height = 30 });
			RowDefinitions.Add(new RowDefinition { Height = 30 });
			ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });

			_touchBox = new BoxView();
			Children.Add(_touchBox);
			SetRowSpan(_touchBox, 2);
			// Spans the icon and text columns but not the button column, so the identify button
			// handles its own touches.
			SetColumnSpan(_touchBox, 4);

			// Input transparent, like the labels, so touches reach the touch box beneath it.
			_image = new LightImageView(true) { InputTransparent = true };
			Children.Add(_image);
			SetRowSpan(_image, 2);

			_name = new SelmerelLabel
			{
				FontSize = App.Sizes.Micro,
				VerticalTextAlignment = TextAlignment.End,
				InputTransparent = true
			};

			Children.Add(_name, 1, 0);
			SetColumnSpan(_name, 3);

			_subtitle = new SelmerelLabel
			{
				FontSize = App.Sizes.Micro,
				VerticalTextAlignment = TextAlignment.Start,
				FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
				InputTransparent = true
			};

			Children.Add(_subtitle, 1, 1);
			SetColumnSpan(_subtitle, 2);

			_sets = new SelmerelLabel
			{
				FontSize = App.Sizes.Micro,
				VerticalTextAlignment = TextAlignment.Start,
				HorizontalTextAlignment = TextAlignment.End,
				LineBreakMode = LineBreakMode.TailTruncation,
				FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
				InputTransparent = true
			};

			Children.Add(_sets, 3, 1);

			_identifyButton = new SelmerelImageButton
			{
				IsLongPressable = true,
				Source = ResourceHelper.GetImageSource("icon_identify_small.png")
			};
			_identifyButton.Clicked += IdentifyClickedHandler;
			_identifyButton.LongPress += IdentifyLongPressHandler;
			Children.Add(_identifyButton, 4, 0);
			SetRowSpan(_identifyButton, 2);

			var touchEffect = new TouchEffect { IsLongPressable = true };
			touchEffect.Clicked += TouchEffectClickedHandler;
			touchEffect.TouchAction += TouchEffectTouchActionHandler;
			touchEffect.LongPress += IconLongPressHandler;

			// Selected rows show the accent color and other rows the gray color, following the
			// view model's IsSelected.
			_touchBox.SetBinding(VisualElement.BackgroundColorProperty, nameof(LightSelectionCellViewModel.IsSelected), BindingMode.Default, new GenericBoolConverter<Color>(App.Colors.AccentColor, App.Colors.GrayColor));
			_touchBox.Effects.Add(touchEffect);
			SetBinding(TransactionIdProperty, "TransactionId");
		}

		void IdentifyLongPressHandler()
		{
			_vm.OnIdentifyLongPress();
		}

		void IconLongPressHandler(object sender, LongPressEventArgs e)
		{
			_vm.OnIconLongPress();
		}

		private void Update()
		{
			_name.Text = _light.Name;
			_subtitle.FormattedText = LightHelper.GetFormattedConnectionStatus(_light);
			_sets.Text = DataService.Instance.GetSetNamesString(_light);
			_image.Update(_light);

			// A light with more than 4 retries, e.g. 5, gets the first color on all three labels;
			// 4 or fewer get the second.
			var color = _light.Retries > 4 ? Color.FromUint(0xFF5C5C5C) : Color.FromUint(0xFFBFBFBF);

			_name.TextColor = _subtitle.TextColor = _sets.TextColor = color;
			_identifyButton.IsSelected = _light.IsIdentifyActive;
		}

		void IdentifyClickedHandler()
		{
			// Takes the button's own selected state as the current one, then flips it locally
			// instead of waiting for Update.
			LightIdentifyHelper.SetIdentifyForLight(_light, !_identifyButton.IsSelected);
			_identifyButton.IsSelected = !_identifyButton.IsSelected;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			// Any other kind of context leaves _light at its previous value.
			if (BindingContext is LightSelectionCellViewModel vm)
			{
				_light = vm.Light;
				Update();
			}
		}

		void TouchEffectClickedHandler()
		{
			(BindingContext as LightSelectionCellViewModel)?.OnItemTapped();
		}

		void TouchEffectTouchActionHandler(object sender, TouchActionEventArgs e)
		{
			// Press feedback runs only for non-selectable cells; selectable ones get their color
			// from the IsSelected binding instead.
			if (IsSelectable) return;
			switch (e.Type)
			{
				case TouchActionType.Pressed:
					_touchBox.Color = App.Colors.AccentColor;
					break;
				case TouchActionType.Moved:
				case TouchActionType.Exited:
					break;
				case TouchActionType.Released:
				case TouchActionType.Cancelled:
					_touchBox.Color = App.Colors.GrayColor;
					break;
			}
		}
	}
}
