/*
 * Stacks a product image and a small connection badge in the same grid cell, with the badge in the
 * bottom-right corner. The bindable ProdKey chooses which image is loaded and whether the badge is
 * visible. The State setter only forwards the value to the badge, which handles coloring and
 * animation.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelPeripheralImageView : Grid
    {
        /// <summary>
        /// The default is ProductKey.None with two-way binding. Each change runs ProdKeyChanged on
        /// the owning view.
        /// </summary>
        public static readonly BindableProperty ProdKeyProperty = BindableProperty.Create(
            nameof(ProdKey),
            typeof(ProductKey),
            typeof(SelmerelPeripheralImageView),
            ProductKey.None,
            BindingMode.TwoWay,
            propertyChanged: ProdKeyChanged);

        private PeripheralConnectionState _state;
        public PeripheralConnectionState State
        {
            get => _state;
            set
            {
                _state = value;
                OnConnectionStateChanged();
            }
        }

        public ProductKey ProdKey
        {
            get => (ProductKey) GetValue(ProdKeyProperty);
            set => SetValue(ProdKeyProperty, value);
        }

        private static void ProdKeyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var prodKey = (ProductKey) newValue;
            // Changes on any other bindable type are ignored.
            if (!(bindable is SelmerelPeripheralImageView view))
                return;
            // A ProdId of 0 clears the image.
            if (prodKey.ProdId == 0)
            {
                view._product.Source = null;
            }
            else
            {
                var image = ImageNames.GetProductImageName(prodKey.ProdId);
                // The image name comes from the product id, and ResourceHelper is given the app
                // cache directory to produce the image source.
                view._product.Source = ResourceHelper.GetResourceAsFile(image, Xamarin.Essentials.FileSystem.CacheDirectory);
            }

            // The badge is shown when ProductId.IsEsp32 accepts the key or when ProdId is 25, and
            // hidden otherwise.
            var showBluetooth = ProductId.IsEsp32(prodKey) || (prodKey.ProdId == 25);
            view._bluetooth.IsVisible = showBluetooth;
        }

        public SelmerelPeripheralImageView()
        {
            // The height is the standard row height plus one spacing above and one below.
            HeightRequest = SelmerelSizes.StandardHeight + 2 * SelmerelSizes.Spacing;
            ColumnSpacing = 0;

            _product = new Image();
            // The negative right margin pushes the badge half a spacing past the grid's right
            // edge. It starts Disconnected, which is gray.
            _bluetooth = new PeripheralBluetoothView
            {
                Margin = new Thickness(0, 0, -SelmerelSizes.Spacing * 0.5, 0),
                State = PeripheralConnectionState.Disconnected,
                HeightRequest = SelmerelSizes.Spacing * 2,
                WidthRequest = SelmerelSizes.Spacing * 2.5,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.End,
            };
            // The image is added before the badge, so the badge is drawn on top of the image.
            Children.Add(_product);
            Children.Add(_bluetooth);
        }

        private void OnConnectionStateChanged()
        {
            _bluetooth.State = State;
        }

        private readonly PeripheralBluetoothView _bluetooth;
        private readonly Image _product;
        private readonly PeripheralRedCrossView _redCross;
    }
}
