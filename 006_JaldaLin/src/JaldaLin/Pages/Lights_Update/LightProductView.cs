/*
 * Draws one product row on the lights update page: the product icon, a title and status text, a
 * broadcast progress bar and up to three action buttons. Every value comes from bindings to a
 * LightProductViewModel set as BindingContext. Button taps are routed back to the view model as
 * action numbers 1 to 3. The Actions bindable property forwards each new actions object to the
 * buttons view.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace JaldaLin
{
    public class LightProductView : Grid
    {
        /// <summary>
        /// The changed callback pushes each new value into the buttons view. Binding it to the view
        /// model's Actions lets each Refresh there update the buttons.
        /// </summary>
        public static readonly BindableProperty ActionsProperty =
            BindableProperty.Create(
                "Actions", 
                typeof(LightProductActions), 
                typeof(LightProductView), 
                null, 
                BindingMode.OneWay, 
                null,
                (view, o, n) => ((LightProductView) view).UpdateActions()
            );

        public LightProductActions Actions
        {
            get => (LightProductActions) GetValue(ActionsProperty);
            set => SetValue(ActionsProperty, value);
        }

        /// <summary>
        /// Null until a LightProductViewModel is set as BindingContext. Every handler below checks
        /// for that before using it.
        /// </summary>
        LightProductViewModel ViewModel => BindingContext as LightProductViewModel;

        readonly ProductImageView _image;
        readonly SelmerelLabel _title;
        readonly SelmerelLabel _info;
        readonly StackLayout _labels;
        readonly ProgressBar _progressBar;
        readonly LightProductActionsView _actions;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (ViewModel != null)
            {
                // Peripheral is get-only on the view model and never changes after construction,
                // so one assignment here takes the place of a binding.
                _image.IsConnected = ViewModel.Peripheral;
            }
        }

        public LightProductView()
        {
            var spacing = SelmerelSizes.Spacing;
            Padding = spacing;
            Margin = new Thickness(0, 1);
            RowSpacing = 0;
            ColumnSpacing = SelmerelSizes.Spacing;
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition {Height = GridLength.Star},
                new RowDefinition {Height = GridLength.Auto},
            };
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition {Width = SelmerelSizes.LightFirmwareCellIconWidth},
                new ColumnDefinition {Width = GridLength.Star},
                new ColumnDefinition {Width = GridLength.Auto}
            };

            // The negative margins cancel the grid padding so the background fills the cell. The
            // bottom edge is 2 units shorter, leaving a thin divider strip below each row.
            var background = new BoxView
            {
                Margin = new Thickness(-spacing, -spacing, -spacing, -spacing + 2),
                Color = SelmerelColors.DefaultBackgroundColor
            };
            Children.Add(background);
            SetRowSpan(background, 2);
            SetColumnSpan(background, 3);

            _image = new ProductImageView(true);
            // The seven-tap debug alert is attached only if developer mode is on when the row is
            // created. Turning it on later doesn't affect rows that already exist.
            if (SystemInfo.Current.DeveloperMode)
            {
                var recognizer = new MultiTapGestureRecognizer(ShowDebugDescription, 7);
                _image.GestureRecognizers.Add(recognizer);
            }

            _title = new SelmerelLabel
            {
                TextColor = Color.White,
                FontSize = SelmerelSizes.Micro,
            };
            _info = new SelmerelLabel
            {
                TextColor = Color.White, 
                FontSize = SelmerelSizes.Nano,
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Start,
            };
            _labels = new StackLayout{Orientation = StackOrientation.Vertical};
            _labels.Children.Add(_title);
            _labels.Children.Add(_info);
            // Hidden until IsLightsBroadcasting turns true through the binding below. Its progress
            // then follows LightsBroadcastProgress, a fraction from 0 to 1.
            _progressBar = new ProgressBar
            {
                IsEnabled = false, Progress = 1, ProgressColor = SelmerelColors.AccentColor, VerticalOptions = LayoutOptions.Start,
            };

            // Layout: the icon fills column 0 across both rows, the labels and buttons share row
            // 0, and the progress bar spans columns 1 and 2 in row 1.
            Children.Add(_image, 0, 0);
            SetRowSpan(_image, 2);
            Children.Add(_labels, 1, 0);
            Children.Add(_progressBar, 1, 1);
            SetColumnSpan(_progressBar, 2);
            _actions = new LightProductActionsView();
            _actions.Action1.Clicked += Action1Handler;
            _actions.Action2.Clicked += Action2Handler;
            _actions.Action3.Clicked += Action3Handler;
            Children.Add(_actions, 2, 0);
            
            _image.SetBinding(ProductImageView.ProdKeyProperty, nameof(LightProductViewModel.ProdKey));
            _title.SetBinding(Label.TextProperty, nameof(LightProductViewModel.TitleText));
            _info.SetBinding(Label.TextProperty, nameof(LightProductViewModel.InfoText));
            this.SetBinding(ActionsProperty, nameof(LightProductViewModel.Actions));
            _progressBar.SetBinding(IsVisibleProperty, nameof(LightProductViewModel.IsLightsBroadcasting));
            _progressBar.SetBinding(ProgressBar.ProgressProperty, nameof(LightProductViewModel.LightsBroadcastProgress));
            
        }

        void UpdateActions()
        {
            _actions.SetActions(Actions);
        }

        void Action1Handler()
        {
            // The button numbers match the indexes DoAction expects. 1 is the primary action, and
            // 2 and 3 pick the "last" and "custom" versions.
            ViewModel?.DoAction(1);
        }

        void Action2Handler()
        {
            ViewModel?.DoAction(2);
        }

        void Action3Handler()
        {
            ViewModel?.DoAction(3);
        }
        
        void ShowDebugDescription()
        {
            // With no view model the description is null, and the alert is still shown.
            var description = ViewModel?.Product.DebugDescription();
            SelmerelNavigation.Current.DisplayAlert(description);
        }
    }
}
