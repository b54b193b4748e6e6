/*
 * One light's row in a selection list. It shows the product image, the name, a status subtitle,
 * set names and an identify button. Labels refresh when the binding context becomes a
 * LightSelectionCellViewModel, and again whenever the bound TransactionId changes, so changing
 * that value on the context forces a redraw. Taps and long presses on the row, and long presses on
 * the identify button, go to the view model, which passes them to its list. The touch box
 * background follows the view model's IsSelected.
 */
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;

namespace JaldaLin
{
    public class LightSelectionCellView : Grid
    {
        private LightImageView _image;
        private Label _name;
        private Label _subtitle;
        private Label _sets;
        private SelmerelImageButton _identifyButton;
        /// <summary>
        /// The touch box is the tap target and selection background behind the image and labels.
        /// </summary>
        private BoxView _touchBox;

        /// <summary>
        /// Defaults to 0 and binds one way. The change callback calls Update, so every new value
        /// redraws the row.
        /// </summary>
        public static readonly BindableProperty TransactionIdProperty = BindableProperty.Create(
            nameof(TransactionId),
            typeof(int),
            typeof(LightSelectionCellView),
            0,
            BindingMode.OneWay,
            null,
            TransactionIdChanged);

        /// <summary>
        /// When true, the press highlight in the touch handler is skipped. The list creates its
        /// cells with true.
        /// </summary>
        public bool IsSelectable { get; set; } = true;

        public int TransactionId
        {
            get
            {
                return (int)GetValue(TransactionIdProperty);
            }
            set
            {
                SetValue(TransactionIdProperty, value);
            }
        }

        /// <summary>
        /// Null whenever the binding context is not a LightSelectionCellViewModel.
        /// </summary>
        private LightSelectionCellViewModel Context => BindingContext as LightSelectionCellViewModel;

        private ILight Light => Context?.Light;

        public LightSelectionCellView()
        {
            InitControls();
        }

        private void InitControls()
        {
            BackgroundColor = SelmerelColors.GrayColor;
            ColumnSpacing = 0;
            RowSpacing = 0;

            // Two fixed 30-unit rows give a 60-unit cell. The columns are a 60-unit image, three
            // equal star columns for text and a 60-unit identify button.
            RowDefinitions.Add(new RowDefinition { Height = 30 });
            RowDefinitions.Add(new RowDefinition { Height = 30 });

            ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });

            _touchBox = new BoxView { AutomationId = "light_selection_view" };
            Children.Add(_touchBox);
            // Spanning both rows and the first four columns keeps the identify button's column
            // outside the tap area.
            SetRowSpan(_touchBox, 2);
            SetColumnSpan(_touchBox, 4);

            _image = new LightImageView(true) { Margin = new Thickness(0, 0, 4, 0) };
            // The image and labels are input transparent, so touches on them reach the touch box
            // underneath.
            _image.InputTransparent = true;
            Children.Add(_image);
            SetRowSpan(_image, 2);

            _name = new SelmerelLabel { VerticalTextAlignment = TextAlignment.End, InputTransparent = true };
            // The name spans columns 1 to 3 on the top row. The subtitle takes columns 1 and 2
            // below it, and the set names sit right-aligned and tail-truncated in column 3.
            this.Children_Add(_name, 1, 0);
            SetColumnSpan(_name, 3);

            _subtitle = new SelmerelMicroLabel { VerticalTextAlignment = TextAlignment.Start, FontAttributes = FontAttributes.Bold | FontAttributes.Italic, InputTransparent = true };
            this.Children_Add(_subtitle, 1, 1);
            SetColumnSpan(_subtitle, 2);

            _sets = new SelmerelMicroLabel { VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.End, LineBreakMode = LineBreakMode.TailTruncation, FontAttributes = FontAttributes.Bold | FontAttributes.Italic, InputTransparent = true };
            this.Children_Add(_sets, 3, 1);

            _identifyButton = new SelmerelImageButton("icon_identify_small.png", true);
            _identifyButton.Clicked += IdentifyClickedHandler;
            _identifyButton.LongPress += IdentifyLongPressHandler;

            this.Children_Add(_identifyButton, 4, 0);
            Grid.SetRowSpan(_identifyButton, 2);

            // A click calls OnItemTapped, a long press calls the icon long-press action, and raw
            // touch actions drive the press highlight.
            var tap = new TouchEffect(true);
            tap.Clicked += TouchEffectClickedHandler;
            tap.TouchAction += TouchEffectTouchActionHandler;
            tap.LongPress += IconLongPressHandler;

            // Accent color when selected, gray otherwise, resolved against the inherited binding
            // context.
            _touchBox.SetBinding(BackgroundColorProperty,
                nameof(LightSelectionCellViewModel.IsSelected),
                converter: new FuncConverter<bool, Color>(v => v ? SelmerelColors.AccentColor : SelmerelColors.GrayColor));

            _touchBox.Effects.Add(tap);

            // Binds to the context's TransactionId, so each change on the context reaches
            // TransactionIdChanged and Update.
            this.SetBinding(TransactionIdProperty, nameof(TransactionId));
        }

        private void IdentifyLongPressHandler()
        {
            Context.OnIdentifyLongPress();
        }

        private void IconLongPressHandler(Point point)
        {
            Context.OnIconLongPress();
        }

        private void Update()
        {
            // Without a light, the row keeps whatever it last showed.
            if (Light == null)
                return;

            _name.Text = Light.Name;
            _subtitle.FormattedText = LightStatusTextFormatter.Get(Light);
            _sets.Text = DataService.Instance.GetSetNamesString(Light);

            _image.Update(Light);

            // All three labels get a lighter gray for online lights and a darker gray for offline
            // ones.
            Color color = Light.IsOnline() ? Color.FromUint(0xFFBFBFBF) : Color.FromUint(0xFF5C5C5C);
            _subtitle.TextColor = _sets.TextColor = _name.TextColor = color;

            _identifyButton.IsSelected = Light.IsIdentifyActive;
        }

        private void IdentifyClickedHandler()
        {
            // Both lines flip from the button's current state, so the light and the button agree
            // without waiting for Update.
            Light.IsIdentifyActive = !_identifyButton.IsSelected;
            _identifyButton.IsSelected = !_identifyButton.IsSelected;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Other context types do not trigger a redraw.
            if (BindingContext is LightSelectionCellViewModel)
                Update();
        }

        private void TouchEffectClickedHandler()
        {
            (BindingContext as LightSelectionCellViewModel)?.OnItemTapped();
        }

        private void TouchEffectTouchActionHandler(object sender, TouchActionEventArgs e)
        {
            // The highlight only applies to rows that are not selectable. It sets Color, which is
            // separate from the BackgroundColor bound to IsSelected. Entered paints accent,
            // Released and Cancelled restore gray, and other touch types leave the color
            // unchanged.
            if (IsSelectable)
            {
                return;
            }

            switch (e.Type)
            {
                case TouchActionType.Entered:
                    _touchBox.Color = SelmerelColors.AccentColor;
                    break;
                case TouchActionType.Released:
                case TouchActionType.Cancelled:
                    _touchBox.Color = SelmerelColors.GrayColor;
                    break;
            }
        }

        private static void TransactionIdChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as LightSelectionCellView)?.Update();
        }
    }
}
