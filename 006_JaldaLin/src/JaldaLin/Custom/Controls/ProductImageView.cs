/*
 * Shows a product picture with a second image layered above it for connection state, and can turn
 * taps into Clicked and LongPress events. Setting ProdKey picks the product picture and decides
 * whether the overlay is shown. IsConnected then chooses the overlay's picture, but only while the
 * overlay is visible. A press tints the background with the accent color, and release or cancel
 * restores it from the state set through IsSelected.
 */
using System;
using System.Diagnostics;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ProductImageView : Grid
    {
        public event Action Clicked;

        public event Action LongPress;

        public ProductImageView(bool inputTransparent)
        {
            // Both images ignore input so touches reach the grid's own touch effect; _bt is added
            // last and therefore draws on top of _icon.
            _bt = new SelmerelImage { InputTransparent = true };
            _icon = new SelmerelImage { InputTransparent = true };
            Children.Add(_icon);
            Children.Add(_bt);
            // With inputTransparent true no effect is attached, so Clicked and LongPress never
            // fire.
            if (!inputTransparent)
            {
                var touchEffect = new TouchEffect { IsLongPressable = true };
                touchEffect.Clicked += TouchEffectClickedHandler;
                touchEffect.LongPress += TouchEffectLongPressHandler;
                touchEffect.TouchAction += TouchEffectTouchActionHandler;
                Effects.Add(touchEffect);
            }
        }

        // Touches reach Clicked and LongPress through the view's touch effect (its event bus) unless it is input transparent.
        public ProductImageView(bool useEventBus, bool inputTransparent = false) : this(inputTransparent || !useEventBus)
        {
        }

        void TouchEffectClickedHandler()
        {
            Clicked?.Invoke();
        }

        void TouchEffectLongPressHandler(Point point)
        {
            LongPress?.Invoke();
        }

        void TouchEffectTouchActionHandler(object sender, TouchActionEventArgs args)
        {
            if (args.Type == TouchActionType.Pressed)
            {
                BackgroundColor = SelmerelColors.AccentColor;
                return;
            }
            // Moves and other touch types leave the tint as it is.
            if (args.Type == TouchActionType.Released || args.Type == TouchActionType.Cancelled)
            {
                UpdateBackgroundColor();
            }
        }

        private void UpdateBackgroundColor()
        {
            BackgroundColor = _isSelected ? SelmerelColors.AccentColor : Color.Transparent;
        }

        public ProductKey ProdKey
        {
            get { return (ProductKey) GetValue(ProdKeyProperty); }
            set { SetValue(ProdKeyProperty, value); }
        }

        private static void ProdKeyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var image = (ProductImageView) bindable;
            var prodKey = (ProductKey) newValue;

            // ProdId 0 hides the overlay, clears the picture and breaks into an attached debugger
            // without loading any image.
            if (prodKey.ProdId == 0)
            {
                image._bt.IsVisible = false;
                image._icon.Source = null;
                Debugger.Break();
                return;
            }
            // The overlay appears only for products that ProductId.IsEsp32 accepts or that have
            // ProdId 25.
            image._bt.IsVisible = ProductId.IsEsp32(prodKey) || prodKey.ProdId == 25;
            image._icon.SetImage(ImageNames.GetProductImageName(prodKey.ProdId));
        }

        public static readonly BindableProperty ProdKeyProperty =
            BindableProperty.Create(nameof(ProdKey), typeof(ProductKey), typeof(ProductImageView),
                ProductKey.None, BindingMode.OneWay, null, ProdKeyChanged);


        /// <summary>
        /// Write-only; remembered so that releasing a touch restores the accent color on a selected
        /// view.
        /// </summary>
        public bool IsSelected
        {
            set
            {
                _isSelected = value;
                UpdateBackgroundColor();
            }
        }

        public bool CanBluetooth { get; set; }

        public bool CanWifi { get; set; }

        public BridgeConnectionMethod ConnectionMethod { get; set; }

        /// <summary>
        /// Changes to the bindable value are forwarded to the write-only IsConnected setter.
        /// </summary>
        public static readonly BindableProperty IsConnectedProperty = BindableProperty.Create(nameof(IsConnected), typeof(bool), typeof(ProductImageView), false,
            propertyChanged: (b, o, n) => ((ProductImageView)b).IsConnected = (bool)n);

        public bool IsConnected
        {
            set
            {
                // A hidden overlay is not updated, so ProdKey must be set before IsConnected; a
                // later ProdKey change does not reapply the last connection state.
                if (_bt.IsVisible)
                {
                    var file = value ? "light_bt_connected.png" : "light_bt_disconnected.png";
                    _bt.SetImage(file);
                }
            }
        }

        private SelmerelImage _bt;
        private SelmerelImage _icon;
        private bool _isSelected;
    }
}
