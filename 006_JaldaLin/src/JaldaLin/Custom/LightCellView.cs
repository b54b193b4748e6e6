/*
 * Defines a light list cell and the base for its view model. The cell redraws itself whenever the
 * view model's TransactionId changes. The cell binds its TransactionIdProperty to that value, so
 * each Update call on the view model raises a property change, fires TransactionIdChanged and
 * makes the cell re-read the light. The cell's own Update turns the light's name, retries, alarm,
 * power, battery, temperature and input source into label text, button visibility and column
 * widths. Taps on the cell's parts are forwarded to the matching view model methods.
 */
using JaldaLin.Lib;
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightCellViewModelBase : ViewModelBase
    {
        /// <summary>
        /// A counter with no meaning of its own. Only the change notification it raises matters, so
        /// a cell bound to it knows to redraw.
        /// </summary>
        int _transactionId;

        public ILight Light { get; }
        public virtual bool IsSelected { get; set; }

        public int TransactionId
        {
            get => _transactionId;
            set
            {
                _transactionId = value;
                OnPropertyChanged(nameof(TransactionId));
            }
        }

        /// <summary>
        /// Increments TransactionId, which raises PropertyChanged. Bound cells then run
        /// LightCellView.Update, for example when the counter moves from 3 to 4.
        /// </summary>
        public void Update()
        {
            TransactionId += 1;
        }

        protected LightCellViewModelBase(ILight light)
        {
            Light = light;
        }
    }

    public partial class LightCellView : Grid
    {
        /// <summary>
        /// Defaults to 0 and is bound one-way. TransactionIdChanged runs only when the bound value
        /// actually changes.
        /// </summary>
        public static readonly BindableProperty TransactionIdProperty =
            BindableProperty.Create(nameof(TransactionId), typeof(int), typeof(LightCellView), 0, BindingMode.OneWay, null, TransactionIdChanged);

        /// <summary>
        /// C is used as the height of each of the three rows, so the cell is 60 units tall.
        /// </summary>
        const int C = 20;
        const int B = 40;
        /// <summary>
        /// D is the width of the image, status and identify columns and of the temperature icon.
        /// Update also sets the status column to D or 0.
        /// </summary>
        const int D = 60;

        LightCellViewModel _vm;
        readonly Label _name;
        readonly Label _subtitle;
        readonly Label _additionInfo;
        readonly SelmerelImageButton _alarmButton;
        readonly SelmerelImageButton _standbyButton;
        readonly SelmerelImageButton _powerOnButton;
        readonly BatteryView _battery;
        readonly TemperatureIcon _temperatureIcon;
        readonly SelmerelImageButton _identifyButton;
        readonly LightImageView _image;

        public int TransactionId
        {
            get => (int)GetValue(TransactionIdProperty);
            set => SetValue(TransactionIdProperty, value);
        }

        static void TransactionIdChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as LightCellView).Update();
        }

        public LightCellView()
        {
            RowSpacing = 0;
            ColumnSpacing = 5;
            BackgroundColor = App.Colors.GrayColor;
            // The layout has three rows and six columns: image, text, a status button slot,
            // temperature, battery and identify. Column 1 is the only star-sized column, so it
            // takes whatever width is left.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition {Height = C },
                new RowDefinition {Height = C },
                new RowDefinition {Height = C }
            };
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = D },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = D },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = B },
                new ColumnDefinition { Width = D }
            };
            _image = new LightImageView(false);
            _image.Clicked += ImageClickedHandler;
            _image.LongPress += ImageLongPressHandler;

            _name = new SelmerelLabel
            {
                FontSize = App.Sizes.Micro
            };
            _subtitle = new SelmerelLabel
            {
                FontSize = App.Sizes.Micro,
                VerticalOptions = LayoutOptions.Start
            };
            _additionInfo = new SelmerelLabel
            {
                FontSize = App.Sizes.Micro,
                FontAttributes = FontAttributes.Italic | FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.End
            };
            _alarmButton = new SelmerelImageButton("icon_alarm_armed.png")
            {
                IsEnabled = false
            };
            _standbyButton = new SelmerelImageButton("icon_power_standby_small.png");
            _standbyButton.Clicked += StandbyOrPowerOnButtonClickedHandler;
            _powerOnButton = new SelmerelImageButton("icon_poweron_small.png");
            _powerOnButton.Clicked += StandbyOrPowerOnButtonClickedHandler;

            _battery = new BatteryView() { Margin = new Thickness(0, App.Sizes.Spacing) };

            _temperatureIcon = new TemperatureIcon { IsVisible = false, WidthRequest = D };
            _temperatureIcon.Clicked += TemperatureIconClickedHandler;
            _identifyButton = new SelmerelImageButton
            {
                Source = ResourceHelper.GetImageSource("icon_identify_small.png"),
                IsLongPressable = true
            };
            _identifyButton.Clicked += IdentifyButtonClickedHandler;
            _identifyButton.LongPress += IdentifyButtonLongPressHandler;

            var touchEffect = new TouchEffect();
            touchEffect.Clicked += TouchEffectClickedHandler;
            touchEffect.TouchAction += TouchEffectTouchActionHandler;
            var view = new BoxView();
            view.Effects.Add(touchEffect);

            Children.Add(_image);
            Children.Add(_name, 1, 0);
            Children.Add(_subtitle, 1, 1);
            Children.Add(_additionInfo, 1, 2);
            // The alarm, standby and power buttons share cell (2,0). Update makes at most one of
            // them visible.
            Children.Add(_alarmButton, 2, 0);
            Children.Add(_standbyButton, 2, 0);
            Children.Add(_powerOnButton, 2, 0);

            Children.Add(_temperatureIcon, 3, 0);
            Children.Add(_battery, 4, 0);
            Children.Add(_identifyButton, 5, 0);
            // The BoxView is added last, so it sits on top of the three text labels in column 1
            // and receives touches for that area through the TouchEffect.
            Children.Add(view, 1, 0);

            SetRowSpan(_image, 3);
            SetRowSpan(_subtitle, 2);
            SetRowSpan(_alarmButton, 3);
            SetRowSpan(_standbyButton, 3);
            SetRowSpan(_powerOnButton, 3);
            SetRowSpan(_temperatureIcon, 3);
            SetRowSpan(_battery, 3);
            SetRowSpan(_identifyButton, 3);
            SetRowSpan(view, 3);
            // The binding is set last, after every child exists, because a binding change can call
            // Update, which touches all of them.
            this.SetBinding(TransactionIdProperty, nameof(LightCellViewModel.TransactionId));
        }

        void Update()
        {
            // Update returns early without a bound LightCellViewModel or a light. Because of this,
            // UpdateAdditionalLine can rely on _vm being set.
            var light = _vm?.Light;
            if (light == null) return;
            var name = light.Name;
            _name.Text = name;

            // Once a light has more than 4 retries, all three labels are drawn in the text color
            // with its luminosity set to 0.44. With 5 retries the text is dimmed; with 4 it is
            // not.
            bool hasRetried = light.Retries > 4;
            var textColor = App.Colors.TextColor;
            if (hasRetried)
            {
                textColor = textColor.WithLuminosity(0.44);
            }
            _subtitle.TextColor = _additionInfo.TextColor = _name.TextColor = textColor;

            _subtitle.FormattedText = LightHelper.GetFormattedConnectionStatus(light, textColor);

            var alarm = light.Alarm;
            var power = false;
            var standby = false;
            // The status buttons are mutually exclusive in priority order: alarm, then powered
            // off, then standby. For example, a light with no alarm that is powered off shows only
            // the power-on button, even if IsStandby is true.
            if (!alarm)
            {
                power = !light.IsPoweredOn;
                if (!power)
                {
                    standby = light.IsStandby;
                }
            }

            _alarmButton.IsVisible = alarm;
            _powerOnButton.IsVisible = power;
            _standbyButton.IsVisible = standby;

            var xButtonsVisible = alarm || power || standby;
            // The status column collapses to width 0 when no status button is visible, which gives
            // the text column that space.
            ColumnDefinitions[2].Width = xButtonsVisible ? D : 0;

            // The flag passed to the battery view is true only for product id 46.
            var isKeyLight = light.ProdId == 46;
            _battery.Update(light.IsOnAC, light.IsCharging, light.BatteryLevel, isKeyLight);
            _identifyButton.IsSelected = LightIdentifyHelper.IsIdentifyActive(light);
            _image.Update(light);
            _temperatureIcon.Color = TemperatureIndicator.GetTemperatureColor(light.LedTemperature, light.ProdId);
            _temperatureIcon.TemperatureHeightFactor = TemperatureIndicator.GetTemperatureHeightFactor(light.LedTemperature, light.ProdId);
            _temperatureIcon.IsVisible = TemperatureIndicator.IsHot(light.LedTemperature, light.ProdId);
            // The additional-info label is shown only while the temperature icon is hidden.
            _additionInfo.IsVisible = !_temperatureIcon.IsVisible;
            UpdateAdditionalLine();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // _vm is replaced only when the new context is a LightCellViewModel. Any other context
            // leaves the previous view model and display unchanged.
            if (BindingContext is LightCellViewModel vm)
            {
                _vm = vm;
                Update();
            }
        }

        /// <summary>
        /// Picks the text for the bottom line. The input source decides first: Pre shows set names,
        /// and the DMX-like sources show the address zero-padded to three digits (address 7 gives
        /// "DMX: 007"). Other sources leave the text empty. The sort modes DMX, Strength, Set and
        /// Runtime then overwrite that choice, and any other sort mode keeps the source-based text.
        /// </summary>
        void UpdateAdditionalLine()
        {
            var additionalInfo = string.Empty;

            var filter = DataService.Instance.LightFilter;

            var currentSource = DmxInputSelect.FromInputSelectRaw(_vm.Light.InputSelectRaw).CurrentSource;
            if (currentSource == InputSelect.InputSource.Pre)
            {
                additionalInfo = DataService.Instance.GetSetNamesString(_vm.Light);
            }
            else if(currentSource == InputSelect.InputSource.DMX || currentSource == InputSelect.InputSource.Error
                || currentSource == InputSelect.InputSource.InvalidJumper || currentSource == InputSelect.InputSource.Streamed)
            {
                additionalInfo = $"DMX: {_vm.Light.DmxAddress:000}";
            }

            switch (filter.Sort)
            {
                case LightsFilter.SortMode.DMX:
                    additionalInfo = $"DMX: {_vm.Light.DmxAddress:000}";
                    break;
                case LightsFilter.SortMode.Strength:
                    additionalInfo = _vm.Light.FormatDbmString();
                    break;
                case LightsFilter.SortMode.Set:
                    additionalInfo = DataService.Instance.GetSetNamesString(_vm.Light);
                    break;
                case LightsFilter.SortMode.Runtime:
                    additionalInfo = $"{Localization.Current.sidebar_minimum_runtime}: {_vm.Light.Runtime.GetString()}";
                    break;
            }
            _additionInfo.Text = additionalInfo;
        }

        void IdentifyButtonClickedHandler()
        {
            _vm.OnIdentifyButtonClicked();
        }

        void IdentifyButtonLongPressHandler()
        {
            _vm.OnIdentifyButtonLongPress();
        }

        void ImageClickedHandler()
        {
            _vm.OnLightIconClicked();
        }

        void ImageLongPressHandler()
        {
            _vm.OnIconLongPress();
        }

        void StandbyOrPowerOnButtonClickedHandler() => _vm.OnStandbyOrPowerOnButtonClicked();

        void TouchEffectClickedHandler()
        {
            _vm.OnClicked();
        }

        void TemperatureIconClickedHandler()
        {
            _vm.OnTemperatureIconClickedHandler();
        }

        /// <summary>
        /// Pressing saves the current background and shows the accent color. Any release, cancel,
        /// move or exit restores the saved color, so a drag also ends the highlight.
        /// </summary>
        void TouchEffectTouchActionHandler(object sender, TouchActionEventArgs e)
        {
            switch (e.Type)
            {
                case TouchActionType.Pressed:
                    _backgroundColor = BackgroundColor;
                    BackgroundColor = App.Colors.AccentColor;
                    break;
                case TouchActionType.Released:
                case TouchActionType.Cancelled:
                case TouchActionType.Moved:
                case TouchActionType.Exited:
                    BackgroundColor = _backgroundColor;
                    break;
            }
        }
    }
}
