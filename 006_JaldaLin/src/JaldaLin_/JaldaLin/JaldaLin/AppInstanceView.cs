/*
 * Draws one list row as a gray grid holding a two-line label bound to an AppInstanceViewModel's
 * Text and Detail, and reports taps back to that view model. A touch effect on the label paints
 * the row with the accent color while it is pressed and restores gray on release or cancel. Clicks
 * go through Utils.Throttle before reaching the view model's OnClicked, which raises Clicked with
 * the view model itself. Setting App raises property changes for Text and Detail, so a row
 * refreshes when the list swaps in a new instance.
 */
namespace JaldaLin
{
    using System;
    using System.Threading;
    using Xamarin.Forms;

    public class AppInstanceView : Grid
    {
        private DoubleLabel _label;
        /// <summary>
        /// Per-row token source handed to Utils.Throttle by reference, so that helper can replace
        /// it from one click to the next.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// The row's binding context, set by the ViewCell; it is null when the context is not an
        /// AppInstanceViewModel.
        /// </summary>
        private AppInstanceViewModel _vm { get { return BindingContext as AppInstanceViewModel; } }

        public AppInstanceView()
        {
            _cts = new CancellationTokenSource();

            BackgroundColor = SelmerelColors.GrayColor;
            _label = new DoubleLabel
            {
                TextColor = SelmerelColors.WhiteTextColor,
                DetailColor = SelmerelColors.WhiteTextColor,
                Margin = SelmerelSizes.Spacing,
                GroupFontSizeEnabled = false,
                FitFontSize = false,
                VerticalOptions = LayoutOptions.Center,
                FontSize = SelmerelSizes.Small,
            };

            var effect = new TouchEffect();
            effect.Clicked += ClickedHandler;
            effect.TouchAction += TouchActionHandler;

            // The paths resolve against the view model in BindingContext; its App setter raises
            // changes for both names.
            _label.SetBinding(DoubleLabel.TextProperty, "Text");
            _label.SetBinding(DoubleLabel.DetailProperty, "Detail");
            _label.Effects.Add(effect);
            Children.Add(_label);
        }

        /// <summary>
        /// Comes from the same TouchEffect as Clicked, so the highlight follows raw touches and is
        /// not throttled.
        /// </summary>
        private void TouchActionHandler(object sender, TouchActionEventArgs args)
        {
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    BackgroundColor = SelmerelColors.AccentColor;
                    break;
                case TouchActionType.Cancelled:
                case TouchActionType.Released:
                    BackgroundColor = SelmerelColors.GrayColor;
                    break;
            }
        }

        private void ClickedHandler()
        {
            Utils.Throttle(300, ref _cts, _vm.OnClicked);
        }
    }

    public class AppInstanceViewModel : ViewModelBase
    {
        private AppInstance _app;
        public AppInstance App
        {
            get { return _app; }
            set
            {
                _app = value;
                // Text and Detail are computed from App and have no setters, so these
                // notifications are what make bound labels read them again.
                OnPropertyChanged(nameof(Text));
                OnPropertyChanged(nameof(Detail));
            }
        }

        /// <summary>
        /// Reads App directly, so App must not be null while the label is bound.
        /// </summary>
        public string Text => App.Name;

        public string Detail => App.Address;

        public event Action<AppInstanceViewModel> Clicked;

        public AppInstanceViewModel(AppInstance app)
        {
            App = app;
        }

        public void OnClicked()
        {
            Clicked?.Invoke(this);
        }
    }
}
