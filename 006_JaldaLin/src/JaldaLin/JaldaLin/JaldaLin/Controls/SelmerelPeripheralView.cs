/*
 * Shows one peripheral as a tappable row. The three-column grid holds the product image, the name
 * and status text, and a fixed-width battery indicator. A hidden rssi label spans all three
 * columns. A BoxView added last covers the whole row and carries the touch effect. Assigning a
 * SelmerelPeripheral as BindingContext stores it and calls Refresh, which maps its connection
 * state to the image badge state, the subtitle text and the battery visibility. A press highlights
 * the background, a release or cancel restores it, and a click passes the peripheral to
 * AppControllerService.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public partial class SelmerelPeripheralView : Grid
    {
        public SelmerelPeripheralView()
        {
            BackgroundColor = SelmerelColors.GrayColor;
            ColumnSpacing = 0;
            Padding = SelmerelSizes.Spacing;
            HeightRequest = SelmerelSizes.StandardHeight;

            // The first column is as wide as the row is tall, giving the image a square cell.
            ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = SelmerelSizes.StandardHeight
            });
            ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Star
            });
            // The fixed 40-unit column holds the battery indicator.
            ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = 40
            });

            _image = new SelmerelPeripheralImageView();
            // Children.Add with no position places the image in column 0, row 0.
            Children.Add(_image);

            var stackLayout = new StackLayout
            {
                Spacing = 2,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(10, 0),
                InputTransparent = true
            };
            Children.Add(stackLayout, 1, 0);

            _name = new SelmerelLabel
            {
                TextColor = Color.Silver,
                FontAttributes = FontAttributes.Bold,
                FontSize = SelmerelSizes.SidebarButtonFontSize
            };
            stackLayout.Children.Add(_name);

            _subtitle = new SelmerelLabel
            {
                TextColor = Color.Silver,
                FontSize = SelmerelSizes.SidebarButtonFontSize
            };
            stackLayout.Children.Add(_subtitle);


            _battery = new BatteryView()
            {
                Margin = 5,
                InputTransparent = true
            };
            Children.Add(_battery, 2, 0);

            _rssi = new SelmerelLabel
            {
                TextColor = Color.Silver,
                FontSize = SelmerelSizes.Micro,
                FontAttributes = FontAttributes.None,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Start
            };
            Children.Add(_rssi, 0, 0);
            // The rssi label spans all columns and sits at the top right.
            Grid.SetColumnSpan(_rssi, 3);

            var boxView = new BoxView();
            var effect = new TouchEffect();
            effect.Clicked += TouchEffectClickedHandler;
            effect.TouchAction += TouchEffectTouchActionHandler;
            boxView.Effects.Add(effect);

            // The image's ProdKey follows the bound peripheral's ProdKey, which updates the
            // product picture and the badge visibility.
            _image.SetBinding(SelmerelPeripheralImageView.ProdKeyProperty, "ProdKey");

            // Added last, so it is the topmost child across all three columns and receives the
            // touches.
            Children.Add(boxView);
            Grid.SetColumnSpan(boxView, 3);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A BindingContext of any other type leaves the previously stored peripheral and the
            // display unchanged.
            if (BindingContext is SelmerelPeripheral peripheral)
            {
                _peripheral = peripheral;
                Refresh();
            }
        }

        public void Refresh()
        {
            // Nothing is shown until a peripheral has been bound.
            if (_peripheral == null)
                return;
            string connectionText;
            switch (_peripheral.State)
            {
                // Offline and Disconnected look the same: a gray badge and the tap-to-connect
                // text.
                case ConnectionState.Offline:
                case ConnectionState.Disconnected:
                    _image.State = PeripheralConnectionState.Disconnected;
                    connectionText = Localization.Current.sidebar_tap_to_connect;
                    break;
                case ConnectionState.Connecting:
                    _image.State = PeripheralConnectionState.Connecting;
                    // While pairing, a fixed English text replaces the localized connecting text.
                    connectionText = _peripheral.Pairing ? "Setting up security..." : Localization.Current.sidebar_connecting;
                    break;
                case ConnectionState.Connected:
                    _image.State = PeripheralConnectionState.Connected;
                    // The version text comes from CoreService.Current, not from _peripheral.
                    connectionText = CoreService.Current.FirmwareVersion.VersionStringUser;
                    break;
                case ConnectionState.NotPaired:
                    _image.State = PeripheralConnectionState.Disconnected;
                    connectionText = Localization.Current.sidebar_tap_to_pair;
                    break;
                default:
                    // A state not listed above throws, and the labels are left unchanged.
                    throw new System.Exception($"Unknown state: {_peripheral.State}");
            }

            _name.Text = _peripheral.Name;
            _subtitle.Text = connectionText;
            // The rssi text is still updated, but the label is always hidden.
            _rssi.IsVisible = false;
            _rssi.Text = $"rssi: {_peripheral.Rssi}";

            // The battery is shown and updated only when the peripheral is Connected.
            _battery.IsVisible = (_peripheral.State == ConnectionState.Connected);
            if (_battery.IsVisible)
            {
                // A ProdId of 46 is passed to the battery view as its isDimmerSwitch flag.
                var isDimmerSwitch = (_peripheral.ProdKey.ProdId == 46);
                _battery.Update(false, _peripheral.IsCharging, _peripheral.BatteryLevel, isDimmerSwitch);
            }
        }

        private void TouchEffectTouchActionHandler(object sender, TouchActionEventArgs e)
        {
            switch (e.Type)
            {
                case TouchActionType.Pressed:
                    // The current color is saved so that Released or Cancelled can restore it
                    // after the accent highlight.
                    _backgroundColor = BackgroundColor;
                    BackgroundColor = SelmerelColors.AccentColor;
                    break;
                case TouchActionType.Released:
                case TouchActionType.Cancelled:
                    BackgroundColor = _backgroundColor;
                    break;
            }
        }

        private void TouchEffectClickedHandler()
        {
            // _peripheral is null if no SelmerelPeripheral has been bound yet.
            AppControllerService.OnUserActionForPeripheral(_peripheral);
        }

        private SelmerelPeripheral _peripheral;

        private readonly SelmerelPeripheralImageView _image;
        private readonly SelmerelLabel _name;
        private readonly SelmerelLabel _subtitle;
        private readonly SelmerelLabel _rssi;
        private readonly BatteryView _battery;
    }
}
