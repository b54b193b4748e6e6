using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// One row of the lights list (its BindingContext is a LightVM): the light's image, name, status line and
    /// additional info, identify button and, with status buttons, the standby/power and temperature buttons.
    /// Each tap runs the command the list set for it, with the LightVM.
    /// </summary>
    public class LightItemTemplate : Grid
    {
        private const string TAG = "LightItemTemplate";

        private readonly IValueConverter _additionalInfoConverter;
        private readonly LightImageView _image;
        private readonly Label _name;
        private readonly Label _subtitle;
        private readonly Label _additionalInfo;
        private readonly SelmerelImageButton _identifyButton;
        private readonly SelmerelImageButton _standbyOrPowerButton;
        private readonly SelmerelImageButton _temperatureButton;
        private LightVM _vm;

        public ICommand CellClickedCommand { get; set; }
        public ICommand LightSelectedCommand { get; set; }
        public ICommand LightLongPressCommand { get; set; }
        public ICommand IdentifySelectedCommand { get; set; }
        public ICommand IdentifyLongPressCommand { get; set; }
        public ICommand StandbyOrPowerOnButtonClickedCommand { get; set; }
        public ICommand TemperatureClickedCommand { get; set; }

        public LightItemTemplate(IValueConverter additionalInfoConverter, bool withStatusButtons = false)
        {
            _additionalInfoConverter = additionalInfoConverter;
            BackgroundColor = SelmerelColors.GrayColor;
            ColumnSpacing = 0;
            RowSpacing = 0;
            RowDefinitions.Add(new RowDefinition { Height = 30 });
            RowDefinitions.Add(new RowDefinition { Height = 30 });
            ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = withStatusButtons ? 45 : 0 });
            ColumnDefinitions.Add(new ColumnDefinition { Width = 60 });

            var touchBox = new BoxView { AutomationId = "light_item" };
            var tap = new TouchEffect();
            tap.Clicked += () => Execute(CellClickedCommand);
            touchBox.Effects.Add(tap);
            this.Children_Add(touchBox, 1, 0);
            SetRowSpan(touchBox, 2);
            SetColumnSpan(touchBox, 2);

            _image = new LightImageView(false);
            _image.Clicked += () => Execute(LightSelectedCommand);
            _image.LongPress += () => Execute(LightLongPressCommand);
            this.Children_Add(_image, 0, 0);
            SetRowSpan(_image, 2);

            _name = new SelmerelLabel { VerticalTextAlignment = TextAlignment.End, InputTransparent = true };
            this.Children_Add(_name, 1, 0);
            SetColumnSpan(_name, 2);

            _subtitle = new SelmerelMicroLabel { VerticalTextAlignment = TextAlignment.Start, InputTransparent = true };
            this.Children_Add(_subtitle, 1, 1);

            _additionalInfo = new SelmerelMicroLabel { VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.End, InputTransparent = true };
            this.Children_Add(_additionalInfo, 2, 1);

            _standbyOrPowerButton = new SelmerelImageButton("icon_power_standby_small.png") { IsVisible = withStatusButtons };
            _standbyOrPowerButton.Clicked += () => Execute(StandbyOrPowerOnButtonClickedCommand);
            this.Children_Add(_standbyOrPowerButton, 3, 0);

            _temperatureButton = new SelmerelImageButton("icon_temperature.png") { IsVisible = false };
            _temperatureButton.Clicked += () => Execute(TemperatureClickedCommand);
            this.Children_Add(_temperatureButton, 3, 1);

            _identifyButton = new SelmerelImageButton("icon_identify_small.png", true);
            _identifyButton.Clicked += () => Execute(IdentifySelectedCommand);
            _identifyButton.LongPress += () => Execute(IdentifyLongPressCommand);
            this.Children_Add(_identifyButton, 4, 0);
            SetRowSpan(_identifyButton, 2);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (_vm != null)
                _vm.PropertyChanged -= VmPropertyChangedHandler;
            _vm = BindingContext as LightVM;
            if (_vm != null)
                _vm.PropertyChanged += VmPropertyChangedHandler;
            Update();
        }

        private void VmPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(Update);
        }

        private void Update()
        {
            var light = _vm?.Light;
            if (light == null)
                return;

            _image.Update(light);
            _name.Text = light.Name;
            _subtitle.FormattedText = LightStatusTextFormatter.Get(light);
            _additionalInfo.Text = _additionalInfoConverter?.Convert(light, typeof(string), null, null) as string;
            _name.TextColor = _additionalInfo.TextColor = light.IsOnline() ? SelmerelColors.TextColor : SelmerelColors.DarkGrayColor;
            BackgroundColor = _vm.IsSelected ? SelmerelColors.AccentColor : SelmerelColors.GrayColor;
            _identifyButton.IsSelected = _vm.IsIdentifyActive;
            _standbyOrPowerButton.IsSelected = _vm.IsPoweredOn && _vm.IsStandBy;
            _standbyOrPowerButton.Source = _vm.IsPoweredOn ? "icon_power_standby_small.png" : "icon_poweron_small.png";
            _temperatureButton.IsVisible = _standbyOrPowerButton.IsVisible && TemperatureIndicator.IsHot(light.LedTemperature, light.ProdId);
        }

        private void Execute(ICommand command)
        {
            Logger.Info(TAG, _vm?.Light?.Name);
            if (_vm != null && command != null && command.CanExecute(_vm))
                command.Execute(_vm);
        }
    }
}
