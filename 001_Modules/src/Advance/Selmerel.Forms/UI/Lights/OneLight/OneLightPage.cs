/*
 * Shows and edits the settings of one light in a scrolling page. The constructor builds every
 * control once. After that, UpdateControls fills them from the current light and from its entry in
 * a per-light cache. A user change follows one path: its handler sends a command through
 * LightCommandSender, writes the same value into the cache, and logs an event with Tiamat. The DMX
 * controls are grouped in a DmxController, whose events InitDmxHandlers routes into the same
 * send-and-cache pattern. While the page is visible, a timer polls the light for board info and
 * refreshes the controls. Next and previous swap the Light in place and reuse all controls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Only one light is current at a time, held in Light. Every field below belongs to that
    /// light's view and is reused, not rebuilt, when the page switches to another light.
    /// </summary>
    public class OneLightPage : BaseLightsDetailsPage
    {
        /// <summary>
        /// Polling period in milliseconds while the service info panel is visible. RequestLightInfo
        /// picks between this and GENERAL_INTERVAL on each tick.
        /// </summary>
        private static readonly int SERVICE_INFO_INTERVAL = 1000;
        /// <summary>
        /// Polling period in milliseconds when the service info panel is hidden. It is also the
        /// period a fresh timer starts with in OnAppearing.
        /// </summary>
        private static readonly int GENERAL_INTERVAL = 2000;

        /// <summary>
        /// Exists only between OnAppearing and OnDisappearing. Its callback runs on a thread-pool
        /// thread, not the UI thread.
        /// </summary>
        private Timer _refreshLightTimer;

        /// <summary>
        /// Holds the period last given to the timer. ChangeTimerInterval compares against it, so
        /// the timer is only rescheduled when the wanted period really differs.
        /// </summary>
        private int _currentInterval = GENERAL_INTERVAL;

        /// <summary>
        /// Per-light cache read through CachedLight. Handlers write each value they send here, and
        /// UpdateControls reads it back, so the controls show what was last sent even before the
        /// light reports it.
        /// </summary>
        private readonly LightsCacheStorage _cacheStorage2 = new LightsCacheStorage();

        /// <summary>
        /// Root stack of the page. CreateContent adds the sections to it in a fixed order and then
        /// hands it to the scroll view.
        /// </summary>
        private StackLayout _content;

        #region UI elements

        private LightImageView _image;
        private SelmerelImageButton _powerButton;
        private SelmerelImageButton _theftAlarmButton;
        private SelmerelImageButton _standbyButton;
        private SelmerelImageButton _identifyButton;
        private Label _subtitleLabel;
        private Label _firmwareLabel;

        private Label _dbmLabel;
        private Label _nameLabel;

        /// <summary>
        /// Its visibility comes from IsCrmxInstalled, its enabled state from IsCrmxPaired, and its
        /// text from that enabled state; all three are set in UpdateControls.
        /// </summary>
        private TextButton _crmxUnpairButton;
        /// <summary>
        /// Wired to a handler and placed in the layout only for ESP32 products; see
        /// CreateResetControls.
        /// </summary>
        private TextButton _unbondBluetoothButton;

        private TextButton _lockUIButton;
        private SelmerelLabel _lockUILabel;
        /// <summary>
        /// Visible only when both the bridge and the light pass the 5.14.0 firmware check and the
        /// light has an alarm device.
        /// </summary>
        private ElementGridRow _lockUIRow;

        #region Header

        private LightHeader _header;
        private TemperatureIcon _temperatureIcon;
        private BatteryView _batteryLevelView;

        #endregion Header

        #region Warning banners

        /// <summary>
        /// Shown by UpdateDmxControls when ProductRepository finds no product for the light's id
        /// and hardware revision.
        /// </summary>
        private OneLightLightWarningBanner _productWarningBanner;
        /// <summary>
        /// Shown while Light.IsOwnerPinDefault is true. Tapping it opens the same master pin popup
        /// as the change-pin button.
        /// </summary>
        private OneLightLightWarningBanner _masterPinWarningBanner;

        #endregion

        #region ServiceInfo

        /// <summary>
        /// Hidden until ShowServiceInfoHandler runs. While it is visible, RequestLightInfo asks for
        /// two more board info entries and polls every SERVICE_INFO_INTERVAL.
        /// </summary>
        private StackLayout _serviceInfo;
        private TextButton _serviceInfoDownloadLogButton;
        /// <summary>
        /// Holds the text built by BuildServiceInfoText. The share button sends this text, and
        /// hiding the panel clears it.
        /// </summary>
        private Label _serviceInfoLabel;

        #endregion ServiceInfo

        #region Sets info

        /// <summary>
        /// Created in CreateHeader but placed in _runtimeTemperatureGrid, next to the temperature
        /// icon, rather than directly in the header grid.
        /// </summary>
        private RuntimeComboBox _runtimeComboBox;

        // sets controls
        private StackLayout _setsStack;
        /// <summary>
        /// One view per active set address. UpdateSetsControls keeps this list and the children of
        /// _setsStack in step.
        /// </summary>
        private List<OneLightSetView> _setViews;

        #endregion

        #region Grid

        /// <summary>
        /// Two-column grid for lock, DMX, PWM and model-specific rows. Each AddElementControls call
        /// returns a row whose IsVisible hides label and control together.
        /// </summary>
        private ElementGrid _elementGrid;

        private DmxInputSelectImageComboBox _dmxInputSelectImageComboBox;
        /// <summary>
        /// Created at the end of CreateGridControls from the DMX controls built there. Its change
        /// events are handled in InitDmxHandlers, and UpdateDmxControls pushes cached values back
        /// into it.
        /// </summary>
        private DmxController _dmxController;

        // DmxAddress
        private DmxAddressEntry _addressControl;

        // AcFailure
        private ElementGridRow _acFailureRow;
        private Label _acFailureLabel;
        private DmxAcFailureComboBox _acFailureControl;

        // TurnBy180
        private ElementGridRow _turnBy180Row;
        private Label _turnBy180Label;
        private SwitchButton _turnBy180Control;

        // PWM
        private ElementGridRow _pwmRow;
        private Label _pwmLabel;
        private LightPwmButton _pwmButton;

        /// <summary>
        /// Battery priority row, shown only when Light.IsLeoFresnel() is true.
        /// </summary>
        private ElementGridRow _fresnelBatteryPriorityRow;
        private Label _fresnelBatteryPriorityLabel;
        private BatteryModeComboBox _fresnelBatteryPriorityComboBox;

        /// <summary>
        /// Fan mode row, shown only when Light.IsFresnel() is true.
        /// </summary>
        private ElementGridRow _fresnelFanModeRow;
        private Label _fresnelFanModeLabel;
        private FanModeComboBox _fresnelFanModeComboBox;

        // fresnel dmx fan
        private DmxFanControl _dmxFan;
        private Label _dmxFanLabel;
        private ElementGridRow _dmxFanRow;

        // fresnel external battery status
        private SelmerelImage _fresnelExtBatteryStatus;

        // fresnel bluemode by ir
        private Label _enableBlueModeLabel;
        private SwitchButton _enableBlueModeButton;
        /// <summary>
        /// Initial visibility is set during construction and recomputed on every UpdateControls.
        /// </summary>
        private ElementGridRow _enableBlueModeRow;

        #endregion

        #region Temperature label/icon
        /// <summary>
        /// Horizontal stack in the header that holds the runtime combo box, the temperature icon
        /// and the external battery icon, in that order.
        /// </summary>
        private StackLayout _runtimeTemperatureGrid;
        #endregion

        #endregion

        /// <summary>
        /// The order of these calls matters. Light must be set first, because CreateHeader and
        /// CreateResetControls read it. The controls must exist before UpdateControls writes them.
        /// The DMX handlers are attached last, so values pushed into the controller during the
        /// first fill reach no handler.
        /// </summary>
        public OneLightPage(ILight light)
        {
            UpdateLight(light);
            CreateContent();
            UpdateControls();
            InitDmxHandlers();
        }

        #region Create

        private void CreateContent()
        {
            Title = Localization.Current.target_all_lights;
            _content = new StackLayout
            {
                Padding = SelmerelSizes.Spacing,
                Spacing = SelmerelSizes.Spacing,
                BackgroundColor = SelmerelColors.DefaultBackgroundColor
            };

            // Sections are stacked top to bottom in call order: header, banners, service info,
            // sets, reset buttons, settings grid, change PIN.
            CreateHeader();
            CreateWarningBanners();
            CreateServiceInfoControls();
            CreateSetsInfoControls();
            CreateResetControls();
            CreateGridControls();
            CreateChangePinControl();

            SetScrollContent(_content);
        }

        #region Header

        private void CreateHeader()
        {
            _header = new LightHeader(3, 8)
            {
                Padding = 0,
                Margin = 0
            };
            _content.Children.Add(_header);

            // left
            _image = new LightImageView(false) { Margin = SelmerelSizes.Spacing * 1.5 };
            // Tapping the picture flips Light.IsSelected and redraws the picture right away,
            // without waiting for the next timer tick.
            _image.Clicked += ImageClickedHandler;
            _header.Children_Add(_image, 0, 0);
            Grid.SetColumnSpan(_image, 2);
            Grid.SetRowSpan(_image, 2);

            // next/previous
            const string imageFilenamePrevious = "ic_fa_angle_double_left.png";
            var previousButton = new SelmerelImageButton(imageFilenamePrevious, false) { AutomationId = "previous_button" };
            const string imageFilenameNext = "ic_fa_angle_double_right.png";
            var nextButton = new SelmerelImageButton(imageFilenameNext, false) { AutomationId = "next_button" };
            // Both buttons go through MoveToNextLight, which wraps around at either end of the
            // filtered list.
            previousButton.Clicked += PrevButtonClickedHandler;
            nextButton.Clicked += NextButtonClickedHandler;
            _header.Children_Add(previousButton, 0, 2);
            _header.Children_Add(nextButton, 1, 2);

            var separator = new BoxView
            {
                BackgroundColor = SelmerelColors.DefaultBackgroundColor,
                WidthRequest = SelmerelSizes.Spacing / 2,
                HorizontalOptions = LayoutOptions.Start
            };
            _header.Children_Add(separator, 2, 0);
            Grid.SetRowSpan(separator, 3);

            // UpdateDmxControls hides this combo box when the product is unknown, and fills its
            // icons from product.HasXLR and IsCrmxInstalled.
            _dmxInputSelectImageComboBox = new DmxInputSelectImageComboBox { Margin = new Thickness(SelmerelSizes.Spacing / 2, 0, 0, 0) };
            _header.Children_Add(_dmxInputSelectImageComboBox, 2, 2);
            
            // Shown only for lights with an alarm device. UpdateControls sets its image and
            // selected state from the cached IsArmed.
            _theftAlarmButton = new SelmerelImageButton { AutomationId = "theft_alarm_button" };
            _theftAlarmButton.Clicked += TheftAlarmButtonClickedHandler;
            _header.Children_Add(_theftAlarmButton, 3, 2);

            // Visible only while Light.IsPoweredOn is false; the standby button takes its place
            // otherwise.
            _powerButton = new SelmerelImageButton("icon_poweron.png", false);
            _powerButton.Clicked += PowerButtonClickedHandler;
            _header.Children_Add(_powerButton, 4, 2);

            // Not added to the header here; it joins _runtimeTemperatureGrid further down.
            _runtimeComboBox = new RuntimeComboBox { WidthRequest = SelmerelSizes.StandardHeight, HeightRequest = SelmerelSizes.StandardHeight, BackgroundColor = Color.Green };
            _runtimeComboBox.ValueChanged += RuntimeComboBoxValueChangedHandler;

            _standbyButton = new SelmerelImageButton("icon_power_standby.png", false);
            _standbyButton.Clicked += StandbyButtonClickedHandler;
            _header.Children_Add(_standbyButton, 7, 1);

            _identifyButton = new SelmerelImageButton("icon_identify.png", false) { AutomationId = "identify_button" };
            _identifyButton.Clicked += IdentifyButtonClickedHandler;
            _header.Children_Add(_identifyButton, 7, 0);

            // Name
            var nameGrid = new Grid
            {
                RowSpacing = 0,
                Padding = new Thickness(SelmerelSizes.Spacing, SelmerelSizes.Spacing),
                Margin = new Thickness(SelmerelSizes.Spacing, 0, 0, 0),
            };
            nameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            nameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            nameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            _nameLabel = new SelmerelLabel { VerticalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Start };
            nameGrid.Children_Add(_nameLabel, 0, 0);

            _subtitleLabel = new SelmerelLabel { VerticalTextAlignment = TextAlignment.Center };
            nameGrid.Children_Add(_subtitleLabel, 0, 1);

            // The firmware and signal labels share the bottom row of the name grid. Start and End
            // text alignment keeps them on opposite sides, and tail truncation keeps them from
            // wrapping.
            _firmwareLabel = new SelmerelMicroLabel { VerticalTextAlignment = TextAlignment.End, LineBreakMode = LineBreakMode.TailTruncation, VerticalOptions = LayoutOptions.Center };
            nameGrid.Children_Add(_firmwareLabel, 0, 2);

            _dbmLabel = new SelmerelMicroLabel { VerticalTextAlignment = TextAlignment.End, LineBreakMode = LineBreakMode.TailTruncation, HorizontalTextAlignment = TextAlignment.End, VerticalOptions = LayoutOptions.Center };
            nameGrid.Children_Add(_dbmLabel, 0, 2);

            // The recognizer sits on the whole name grid, so a tap on the name, subtitle, firmware
            // or signal text opens the rename popup.
            var nameTapGestureRecognizer = new TapGestureRecognizer();
            nameTapGestureRecognizer.Tapped += ChangeLightNameHandler;
            nameGrid.GestureRecognizers.Add(nameTapGestureRecognizer);

            _header.Children_Add(nameGrid, 2, 0);
            Grid.SetColumnSpan(nameGrid, 5);
            Grid.SetRowSpan(nameGrid, 2);

            // Gets ShowServiceInfoHandler as its callback. This is the only place the page hands
            // that handler out, so it is the only way shown to open the service info panel.
            _batteryLevelView = new BatteryView(ShowServiceInfoHandler)
            {
                Margin = new Thickness(0)
            };

            // Starts hidden. Its height factor and color come from Light here, which needs Light
            // to be set already; UpdateControls recomputes all three on every refresh.
            _temperatureIcon = new TemperatureIcon
            {
                WidthRequest = SelmerelSizes.StandardHeight,
                IsVisible = false,
                TemperatureHeightFactor = TemperatureIndicator.GetTemperatureHeightFactor(Light.LedTemperature, Light.ProdId),
                Color = TemperatureIndicator.GetTemperatureColor(Light.LedTemperature, Light.ProdId)
            };
            _temperatureIcon.Clicked += TemperatureIconClickedHandler;

            _runtimeTemperatureGrid = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            _header.Children_Add(_runtimeTemperatureGrid, 5,2);
            Grid.SetColumnSpan(_runtimeTemperatureGrid, 2);

            _runtimeTemperatureGrid.Children.Add(_runtimeComboBox);
            _runtimeTemperatureGrid.Children.Add(_temperatureIcon);

            // InputTransparent lets taps on the battery icon pass through to the header beneath
            // it.
            _fresnelExtBatteryStatus = new SelmerelImage { Margin = new Thickness(0, SelmerelSizes.Spacing), InputTransparent = true };
            _runtimeTemperatureGrid.Children.Add(_fresnelExtBatteryStatus);

            _header.Children_Add(_batteryLevelView, 7, 2);
        }

        private void TemperatureIconClickedHandler()
        {
            // Tapping the icon shows a temperature alert for the current light.
            LightsUI.ShowLightTemperatureAlert(Light);
        }

        #endregion

        private void CreateWarningBanners()
        {
            _productWarningBanner = new OneLightLightWarningBanner();
            _content.Children.Add(_productWarningBanner);

            // The banner gets the parameterless ShowMasterPinHandler overload; its text is fixed
            // here and only its visibility changes later.
            _masterPinWarningBanner = new OneLightLightWarningBanner(ShowMasterPinHandler)
            {
                Text = Localization.Current.lights_master_pin_not_set
            };
            _content.Children.Add(_masterPinWarningBanner);
        }

        private void CreateServiceInfoControls()
        {
            // Starts hidden; ShowServiceInfoHandler reveals it and
            // HideServiceInfoButtonClickedHandler hides it again.
            _serviceInfo = new StackLayout
            {
                IsVisible = false
            };
            var serviceInfoGrid = new Grid
            {
                Padding = SelmerelSizes.Spacing,
                BackgroundColor = SelmerelColors.DarkGrayColor
            };
            serviceInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            serviceInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            _serviceInfo.Children.Add(serviceInfoGrid);

            int rowIndex = 0;
            serviceInfoGrid.RowDefinitions.Add(new RowDefinition { Height = SelmerelSizes.StandardHeight });
            // Row 0 holds hide and share, row 1 the log download button across both columns, and
            // row 2 the auto-height text label.
            var hideButton = new TextButton
            {
                Text = Localization.Current.lights_hide_service_info,
                VerticalOptions = LayoutOptions.Center
            };
            hideButton.Clicked += HideServiceInfoButtonClickedHandler;
            serviceInfoGrid.Children_Add(hideButton, 0, rowIndex);

            var serviceInfoShareButton = new SelmerelImageButton
            {
                Source = ResourceHelper.GetImageSource(SystemInfo.Current.IsIOS ? 
                    "ic_action_share_ios.png" : "ic_action_share.png"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            serviceInfoShareButton.Clicked += ServiceInfoShareButtonClickedHandler;
            serviceInfoGrid.Children_Add(serviceInfoShareButton, 1, rowIndex);

            serviceInfoGrid.RowDefinitions.Add(new RowDefinition { Height = SelmerelSizes.StandardHeight });
            rowIndex++;

            _serviceInfoDownloadLogButton = new TextButton
            {
                Text = Localization.Current.todo_download_log_file,
                VerticalOptions = LayoutOptions.Center,
            };
            _serviceInfoDownloadLogButton.Clicked += ServiceInfoDownloadButtonClickedHandler;
            serviceInfoGrid.Children_Add(_serviceInfoDownloadLogButton, 0, rowIndex);
            Grid.SetColumnSpan(_serviceInfoDownloadLogButton, 2);

            serviceInfoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rowIndex++;

            // A fixed-width font is picked per platform so the space-padded columns in
            // BuildServiceInfoText line up.
            _serviceInfoLabel = new SelmerelLabel
            {
                FontFamily = SystemInfo.Current.IsAndroid ? "monospace" : "courier",
                LineBreakMode = LineBreakMode.WordWrap,
                Margin = SelmerelSizes.Spacing
            };

            serviceInfoGrid.Children_Add(_serviceInfoLabel, 0, rowIndex);
            Grid.SetColumnSpan(_serviceInfoLabel, 2);

            _content.Children.Add(_serviceInfo);
        }

        private void CreateSetsInfoControls()
        {
            _setViews = new List<OneLightSetView>();

            _setsStack = new StackLayout
            {
                Spacing = 0,
            };

            var setsLabel = new SelmerelLabel
            {
                Text = Localization.Current.targets_sets,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                Margin = 10
            };


            // The header is the first child of _setsStack. UpdateSetsControls appends set views
            // after it and removes only set views, so the header stays on top.
            var setStackHeader = new Grid() { BackgroundColor = SelmerelColors.DarkGrayColor, HorizontalOptions = LayoutOptions.Fill};
            setStackHeader.Children_Add(setsLabel, 0, 0);
            _setsStack.Children.Add(setStackHeader);
            _content.Children.Add(_setsStack);
        }

        private void CreateResetControls()
        {
            var resetGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                ColumnSpacing = SelmerelSizes.Spacing,
                RowSpacing = 0,
                BackgroundColor = SelmerelColors.DarkGrayColor
            };

            var resetButton = new TextButton
            {
                Text = Localization.Current.reset_lights_button,
            };
            resetButton.Clicked += ResetButtonClickedHandler;
            resetGrid.Children.Add(resetButton);
            Grid.SetColumn(resetButton, 0);
            Grid.SetRow(resetButton, 0);

            _crmxUnpairButton = new TextButton();
            _crmxUnpairButton.Clicked += CrmxUnpairButtonClickedHandler;
            resetGrid.Children.Add(_crmxUnpairButton);
            Grid.SetColumn(_crmxUnpairButton, 1);
            Grid.SetRow(_crmxUnpairButton, 0);

            // Starts with visibility from Light.BluetoothBonded. Later refreshes use the cached
            // BluetoothBonded, which UnbondBluetoothHandler clears.
            _unbondBluetoothButton = new TextButton
            {
                IsVisible = Light.BluetoothBonded,
                Margin = new Thickness(0, SelmerelSizes.Spacing, 0, 0),
                Text = "Unbond Bluetooth"
            };

            // For other products the button stays outside the layout and has no Clicked handler,
            // so setting IsVisible on it later has no visible effect.
            if (ProductId.IsEsp32(new ProductKey(Light.ProdId, Light.HwRev)))
            {
                _unbondBluetoothButton.Clicked += UnbondBluetoothHandler;
                resetGrid.Children.Add(_unbondBluetoothButton);
                Grid.SetColumn(_unbondBluetoothButton, 0);
                Grid.SetRow(_unbondBluetoothButton, 1);
                Grid.SetColumnSpan(_unbondBluetoothButton, 2);
            }

            _content.Children.Add(resetGrid);
        }

        private void CreateGridControls()
        {
            const int colCount = 2;
            // 17 matches the rows added below, indexes 0 through 16. Adding another row means
            // raising this count.
            const int rowCount = 17;
            const int horSizeFactor = 5;

            _elementGrid = new ElementGrid(rowCount, colCount, horSizeFactor)
            {
                BackgroundColor = SelmerelColors.DarkGrayColor,
                Padding = new Thickness(SelmerelSizes.Spacing, 0, SelmerelSizes.Spacing, SelmerelSizes.Spacing)
            };

            var rowIndex = 0;

            _lockUILabel = new SelmerelLabel
            {
                Text = "Lock/Unlock",
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                HeightRequest = SelmerelSizes.StandardHeight,
                VerticalTextAlignment = TextAlignment.Center
            };
            _lockUIButton = new TextButton
            {
                Text = Localization.Current.todo_lock_control_panel,
            };
            _lockUIButton.Clicked += LockUiButtonClickedHandler;

            // rowIndex++ hands out the current index and then moves on, so rows keep their source
            // order: lock first, then the DMX header.
            _lockUIRow = _elementGrid.AddElementControls(rowIndex++, _lockUILabel, _lockUIButton);

            var dmxLabel = new SelmerelLabel
            {
                Text = Localization.Current.lights_dmx_settings_header,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                HeightRequest = SelmerelSizes.StandardHeight,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Header row: this overload takes a column index and a single label, with no control
            // beside it.
            _elementGrid.AddElementControls(rowIndex++, 0, dmxLabel); // Header

            var addressLabel = CreateLabel(Localization.Current.lights_dmx_address);
            // Completed fires when editing is confirmed, not on each keystroke, so the address is
            // sent only once per edit.
            _addressControl = new DmxAddressEntry(512)
            {
                SelectAllOnFocus = true,
                BackgroundColor = SelmerelColors.GrayColor,
                TextColor = Color.White,
                Keyboard = Keyboard.Numeric,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 100
            };
            _addressControl.Completed += AddressControlOnCompletedHandler;

            var addressGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                }
            };
            addressGrid.Children_Add(_addressControl, 0, 0);

            _elementGrid.AddElementControls(rowIndex++, addressLabel, addressGrid);

            // The lambda reads Light each time it runs, so after next or previous the button acts
            // on the light being shown, not on the first one.
            var ctmxControl = CrmxNavigation.CreateButton_LinkWithKeyCommand141_1510(() => new[] {Light});
            _elementGrid.AddElementControls(rowIndex++, CreateLabel(""), ctmxControl);

            #region Dmx Profile

            var pixelsLabel = CreateLabel(Localization.Current.dmx_settings_pixels_title);
            var pixelsControl = new DmxPixelsControl();
            var pixelsRow = _elementGrid.AddElementControls(rowIndex++, pixelsLabel, pixelsControl);

            var strobeLabel = CreateLabel(Localization.Current.lights_dmx_strobe);
            var strobeControl = new DmxStrobeControl();
            _elementGrid.AddElementControls(rowIndex++, strobeLabel, strobeControl);

            _dmxFanLabel = CreateLabel(Localization.Current.fan_by_dmx);
            _dmxFan = new DmxFanControl();
            _dmxFan.FanChanged += DmxFanControlChanged;
            _dmxFanRow = _elementGrid.AddElementControls(rowIndex++, _dmxFanLabel, _dmxFan);

            var tableLabel = CreateLabel(Localization.Current.lights_dmx_table);
            var tableControl = new DmxTableComboBox();
            _elementGrid.AddElementControls(rowIndex++, tableLabel, tableControl);

            // This lambda reads _dmxController only when clicked. The field is assigned at the end
            // of this method, so it is set by then.
            var searchControl = new DmxSearchButton(() => { _dmxController.SearchProfile(); }) { AutomationId = "dmx_search_profile" };
            _elementGrid.AddElementControls(rowIndex++, CreateLabel(""), searchControl);
            #endregion

            var failureLabel = CreateLabel(Localization.Current.lights_dmx_failure);
            var failureControl = new DmxFailureComboBox();
            _elementGrid.AddElementControls(rowIndex++, failureLabel, failureControl);

            var dimmerLabel = CreateLabel(Localization.Current.dmx_channel_dimmer_curve);
            var dimmerControl = new DmxDimmerCurveComboBox();
            var dimmerRow = _elementGrid.AddElementControls(rowIndex++, dimmerLabel, dimmerControl);

            _acFailureLabel = CreateLabel(Localization.Current.lights_ac_fail);
            _acFailureControl = new DmxAcFailureComboBox();
            _acFailureRow = _elementGrid.AddElementControls(rowIndex++, _acFailureLabel, _acFailureControl);

            _turnBy180Label = CreateLabel(Localization.Current.todo_turn_by + " 180°");
            _turnBy180Control = new SwitchButton();
            _turnBy180Control.Toggled += TurnBy180ControlToggledHandler;
            _turnBy180Row = _elementGrid.AddElementControls(rowIndex++, _turnBy180Label, _turnBy180Control);

            _pwmLabel = CreateLabel(Localization.Current.lights_pwm_freq);
            _pwmButton = new LightPwmButton();
            _pwmButton.Clicked += PwmButtonClickedHandler;
            _pwmRow = _elementGrid.AddElementControls(rowIndex++, _pwmLabel, _pwmButton);

            // Visibility is set here and again in every UpdateControls, from the same two 5.14.0
            // firmware checks.
            _enableBlueModeLabel = CreateLabel(LocalizationTodo.TODO("Enable blue mode by IR"));
            _enableBlueModeButton = new SwitchButton { ColumnSpacing = SelmerelSizes.Spacing };
            _enableBlueModeButton.Toggled += EnableBlueModeByIRToggledHandler;
            _enableBlueModeRow = _elementGrid.AddElementControls(rowIndex++, _enableBlueModeLabel, _enableBlueModeButton);
            _enableBlueModeRow.IsVisible = BridgeData.Current.CheckFirmwareVersion_5_14_0() && Light.CheckFirmwareVersion_5_14_0();

            _fresnelBatteryPriorityLabel = CreateLabel("Battery Priority");
            _fresnelBatteryPriorityComboBox = new BatteryModeComboBox();
            _fresnelBatteryPriorityComboBox.ValueChanged += FresnelBatteryPriorityComboBoxValueChangedHandler;
            _fresnelBatteryPriorityRow = _elementGrid.AddElementControls(rowIndex++, _fresnelBatteryPriorityLabel, _fresnelBatteryPriorityComboBox);

            _fresnelFanModeLabel = CreateLabel("Fan Mode");
            _fresnelFanModeComboBox = new FanModeComboBox();
            _fresnelFanModeComboBox.ValueChanged += FresnelFanModeComboBoxValueChangedHandler;
            _fresnelFanModeRow = _elementGrid.AddElementControls(rowIndex++, _fresnelFanModeLabel, _fresnelFanModeComboBox);

            _content.Children.Add(_elementGrid);

            // Receives the strobe, address, table, search, input select, failure, AC failure,
            // dimmer, pixels and fan controls, plus the dimmer, pixels and fan rows. AX is set to
            // true as it stands.
            _dmxController = new DmxController(
                strobeControl, _addressControl, tableControl, searchControl, _dmxInputSelectImageComboBox, failureControl, _acFailureControl, dimmerRow, dimmerControl, pixelsRow, pixelsControl, _dmxFanRow, _dmxFan)
            { AX = true };
        }

        /// <summary>
        /// Adds a row with one button that opens the master pin popup; the second column is left
        /// empty.
        /// </summary>
        private void CreateChangePinControl()
        {
            var resetGrid = new Grid
            {
                BackgroundColor = SelmerelColors.DarkGrayColor,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            var button = new TextButton
            {
                Text = Localization.Current.lights_master_pin_change,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(20, 0, 20, 0)
            };
            button.Clicked += ShowMasterPinHandler;

            resetGrid.Children_Add(button, 0, 0); 
            _content.Children.Add(resetGrid);
        }

        /// <summary>
        /// Shared label style for grid rows: word-wrapped and vertically centered. An empty title
        /// gives a spacer beside controls that have no caption.
        /// </summary>
        private Label CreateLabel(string title)
        {
            return new SelmerelLabel
            {
                Text = title, VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Start
            };
        }

        #endregion

        #region Getters

        /// <summary>
        /// Set only through UpdateLight. Changing it also changes which cache entry CachedLight
        /// returns.
        /// </summary>
        private ILight Light { get; set; }

        /// <summary>
        /// Looked up anew on each access, so after UpdateLight every read and write goes to the new
        /// light's entry.
        /// </summary>
        private LightCache CachedLight => _cacheStorage2[Light];

        #endregion

        #region Lifecycle

        protected override void OnAppearing()
        {
            // Put back to the general period before the new timer starts, so _currentInterval
            // matches the period actually given to it.
            _currentInterval = GENERAL_INTERVAL;
            StartRefreshTimer();
            base.OnAppearing();

            // Records an analytics event each time the page appears.
            Tiamat.Track(Tiamat.Events.LightDetailPageAppear);
        }

        protected override void OnDisappearing()
        {
            // Stopping the timer here ends polling while the page is hidden. OnAppearing creates a
            // new timer.
            StopRefreshTimer();
            base.OnDisappearing();
        }

        #endregion Lifecycle

        #region Handlers

        private void InitDmxHandlers()
        {
            // Each handler first writes the new value into the cache and then, except for the
            // address, sends the matching command. The address command is sent by
            // AddressControlOnCompletedHandler instead.
            _dmxController.AddressChanged += address =>
            {
                CachedLight.DmxAddress = address;
            };

            // A NOT_SET part leaves its cached value as it was. The DmxProfile command below still
            // gets all four values, NOT_SET ones included.
            _dmxController.ProfileChanged += (pixels, strobe, table, fan) =>
            {
                if (pixels != DmxPixels.NOT_SET)
                    CachedLight.DmxPixels = pixels;

                if (strobe != DmxStrobe.NOT_SET)
                    CachedLight.DmxStrobe = strobe;

                if (table != DmxTable.NOT_SET)
                    CachedLight.DmxTable = table;

                if (fan != DmxFan.NOT_SET)
                    CachedLight.FanByDmx = fan;

                LightCommandSender.DmxProfile(Light.Uuid, pixels, strobe, table, fan);

                // Only a real strobe value is also stored in DataService for this light.
                if (strobe != DmxStrobe.NOT_SET)
                    DataService.Instance.UpdateLightsDmxStrobe(new[] { Light.Uuid }, strobe);
            };

            _dmxController.FailureChanged += failure =>
            {
                CachedLight.DmxFail = failure;
                LightCommandSender.DmxFailure(Light.Uuid, failure);
            };

            _dmxController.AcFailureChanged += acFailure =>
            {
                CachedLight.DmxAcFailure = acFailure;
                LightCommandSender.DmxACFailure(Light.Uuid, acFailure);
            };

            _dmxController.DimmerChanged += dimmer =>
            {
                CachedLight.DmxDimmer = dimmer;
                LightCommandSender.DmxDimmerCurve(Light.Uuid, dimmer);
            };

            _dmxController.InputSelectChanged += mode =>
            {
                CachedLight.DmxInputSelect = mode;
                LightCommandSender.DmxInputSelect(Light.Uuid, mode);
            };
        }

        private void ImageClickedHandler()
        {
            // Selection is toggled on the light object itself, not in the cache.
            Light.IsSelected = !Light.IsSelected;
            _image.Update(Light);

            Tiamat.Track(Tiamat.Events.LightDetail_ImageSelect);
        }

        private async void ResetButtonClickedHandler(object sender, System.EventArgs e)
        {
            // The light is reset only after the user confirms; declining returns before anything
            // is sent.
            if (!await SelmerelNavigation.Current.CreateAlert()
                .SetTitle(Localization.Current.lights_reset_headline)
                .SetMessage(Localization.Current.lights_reset_text)
                .DisplayConfirmation())
            {
                return;
            }

            LightCommandSender.Reset(Light.Uuid);

            // Clears the cache storage, then writes default values into the current light's entry
            // so the controls show the reset state at once instead of stale values.
            _cacheStorage2.ResetCache();

            CachedLight.DmxAddress = 1;
            CachedLight.DmxStrobe = DmxStrobe.INSTANT;
            CachedLight.DmxTable = DmxTable.TABLE_0;
            CachedLight.DmxFail = DmxFailure.Hold;
            CachedLight.DmxDimmer = DmxDimmerCurve.Incandescent;
            CachedLight.DmxAcFailure = DmxAcFailure.Off;
            CachedLight.PwmHighSpeed = false;
            CachedLight.PwmFps = 0f;
            CachedLight.PwmFreq = 599.4f;

            UpdateControls();

            Tiamat.Track(Tiamat.Events.LightDetail_ResetButton_Msp430);
        }

        private async void CrmxUnpairButtonClickedHandler(object sender, System.EventArgs e)
        {
            // Unpairing is sent only after confirmation, and no cache value is changed.
            if (!await SelmerelNavigation.Current.CreateAlert()
                .SetTitle(Localization.Current.lights_crmx_unpair_headline)
                .SetMessage(Localization.Current.lights_crmx_unpair_text)
                .DisplayConfirmation())
            {
                return;
            }

            LightCommandSender.CrmxUnpair(Light.Uuid);
            Tiamat.Track(Tiamat.Events.LightDetail_Crmx_Unpair);
        }

        private async void UnbondBluetoothHandler(object sender, System.EventArgs e)
        {
            if (!await SelmerelNavigation.Current.CreateAlert()
                .SetTitle("Unbond Bluetooth")
                .SetMessage("Please confirm that you really want to unbond bluetooth of the light(s).")
                .DisplayConfirmation())
            {
                return;
            }

            LightCommandSender.ResetBluetooth(Light.Uuid);
            // The cache is marked unbonded at once, so the following UpdateControls hides the
            // unbond button.
            CachedLight.BluetoothBonded = false;
            UpdateControls();

            Tiamat.Track(Tiamat.Events.LightDetail_Bluetooth_Unbond);
        }

        private void ServiceInfoShareButtonClickedHandler()
        {
            var ns = SelmerelContainer.Current.Resolve<INativeService>();
            // Shares whatever the label holds at that moment, which was built by the latest
            // BuildServiceInfoText.
            ns.ShareText(_serviceInfoLabel.Text);

            Tiamat.Track(Tiamat.Events.LightDetail_ServiceInfoButton_Share);
        }

        private void ServiceInfoDownloadButtonClickedHandler(object sender, System.EventArgs e)
        {
            FileTransferHelper.Run(Light);

            Tiamat.Track(Tiamat.Events.LightDetail_ServiceInfoButton_Download);
        }

        private void HideServiceInfoButtonClickedHandler(object sender, System.EventArgs e)
        {
            _serviceInfo.IsVisible = false;
            // Clearing the text along with hiding means stale data is never shown;
            // ShowServiceInfoHandler rebuilds it first.
            _serviceInfoLabel.Text = string.Empty;

            Tiamat.Track(Tiamat.Events.LightDetail_HideServiceInfoButton);
        }

        private void ShowServiceInfoHandler()
        {
            // The text is built before the panel becomes visible, so it never appears empty. The
            // next RequestLightInfo then switches polling to the faster period.
            BuildServiceInfoText();
            _serviceInfo.IsVisible = true;

            Tiamat.Track(Tiamat.Events.LightDetail_ShowServiceInfoButton);
        }

        private void AddressControlOnCompletedHandler(object sender, System.EventArgs e)
        {
            // The cache takes the value even when it is null. The command is sent only for a
            // non-null value, cast to int.
            CachedLight.DmxAddress = _addressControl.Value;
            if (_addressControl.Value != null)
                LightCommandSender.DmxAddress(Light.Uuid, (int)_addressControl.Value);
        }

        /// <summary>
        /// Parameterless form used as the banner callback. The overload below adapts it to the
        /// Clicked event signature of the change-PIN button.
        /// </summary>
        private async void ShowMasterPinHandler()
        {
            var popup = new LightMasterPinPopup(Light.Uuid);
            await SelmerelNavigation.Current.ShowPopup(popup);

            Tiamat.Track(Tiamat.Events.LightDetail_MasterPin);
        }
        private void ShowMasterPinHandler(object sender, System.EventArgs e)
        {
            ShowMasterPinHandler();
        }

        private void EnableBlueModeByIRToggledHandler(object sender, System.EventArgs e)
        {
            // Reads the switch's new state, sends it, and then mirrors it into the cache.
            bool value = _enableBlueModeButton.IsToggled;
            LightCommandSender.EnableBlueModeByIR(Light.Uuid, value);

            CachedLight.EnableBlueModeByIR = value;
        }

        private void TurnBy180ControlToggledHandler(object sender, System.EventArgs e)
        {
            bool value = _turnBy180Control.IsToggled;
            LightCommandSender.TurnBy180(Light.Uuid, value);

            CachedLight.TurnBy180 = value;

            Tiamat.Track(Tiamat.Events.LightDetail_TurnBy180);
        }

        private async void PwmButtonClickedHandler(object sender, System.EventArgs e)
        {
            // PwmData comes from the cached PWM values, so the popup opens on what was last sent
            // or reset.
            var pwmData = CreatePwmData();
            var popup = new AntiFlickerPopup(pwmData);
            popup.Changed += AntiFlickerPopupChangedHandler;
            await SelmerelNavigation.Current.ShowPopup(popup);
            // The Changed handler is removed once the popup closes, so a reused popup object
            // cannot keep sending PWM commands.
            popup.Changed -= AntiFlickerPopupChangedHandler;

            Tiamat.Track(Tiamat.Events.LightDetail_Fps);
        }

        private void FresnelBatteryPriorityComboBoxValueChangedHandler()
        {
            // The selected battery mode is sent first and then cached for the next refresh.
            var val = _fresnelBatteryPriorityComboBox.Value;
            LightCommandSender.Fresnel_BatteryPriority(Light.Uuid, val);

            CachedLight.IntExtBattMode = val;

            Tiamat.Track(Tiamat.Events.LightDetail_FresnelBatteryPriority);
        }

        private void FresnelFanModeComboBoxValueChangedHandler()
        {
            var val = _fresnelFanModeComboBox.Value;
            LightCommandSender.Fresnel_FanMode(Light.Uuid, val);

            CachedLight.FanMode = val;

            Tiamat.Track(Tiamat.Events.LightDetail_FresnelFanMode);
        }

        private void DmxFanControlChanged(DmxFan fan)
        {
            // Only caches and tracks; this handler itself sends no command.
            CachedLight.FanByDmx = fan;

            Tiamat.Track(Tiamat.Events.LightDetail_FanDMXChanged);
        }

        private void AntiFlickerPopupChangedHandler(PwmData data)
        {
            LightCommandSender.Pwm(Light.Uuid, data);

            // A null HighSpeed is cached as false.
            CachedLight.PwmHighSpeed = data.HighSpeed.GetValueOrDefault();
            CachedLight.PwmFps = data.Fps;
            CachedLight.PwmFreq = data.Freq;

            // Refreshes only the PWM button, not the whole page.
            UpdatePwmControls();

            Tiamat.Track(Tiamat.Events.LightDetail_AntiFlickerPopupChanged);
        }

        private async void ChangeLightNameHandler(object sender, System.EventArgs e)
        {
            var popup = new LightChangeNamePopup(Light);
            // The page refreshes only when the popup returns PopupResult.Delete; the event is
            // tracked whatever the result.
            if (await SelmerelNavigation.Current.ShowPopup(popup) == PopupResult.Delete)
            {
                UpdateControls();
            }

            Tiamat.Track(Tiamat.Events.LightDetail_NameChanged);
        }

        private void IdentifyButtonClickedHandler()
        {
            // The new state is the opposite of the light's current state, and the button is
            // updated at once, without waiting for a refresh.
            var isIdentifyActive = !Light.IsIdentifyActive;
            LightIdentifyHelper.SetIdentifyForLight(Light, isIdentifyActive);
            _identifyButton.IsSelected = isIdentifyActive;

            Tiamat.Track(Tiamat.Events.LightIdentifyActiveChanged);
        }

        private void NextButtonClickedHandler()
        {
            MoveToNextLight(1);

            Tiamat.Track(Tiamat.Events.LightDetails_NextButton);
        }

        private void PrevButtonClickedHandler()
        {
            MoveToNextLight(-1);

            Tiamat.Track(Tiamat.Events.LightDetails_PrevButton);
        }

        /// <summary>
        /// Steps delta places through the filtered, sorted list and wraps at both ends. With 5
        /// lights at index 0, delta -1 gives (0-1+5)%5 = 4, the last one. If Light is not in the
        /// list, IndexOf gives -1, so delta +1 lands on index 0. An empty list leaves the page
        /// unchanged.
        /// </summary>
        private void MoveToNextLight(int delta)
        {
            try
            {
                var lightTargets = DataService.Instance.GetFilteredAndSortedLights().ToList();
                var targetCount = lightTargets.Count;
                if (targetCount == 0)
                    return;

                var currentIndex = lightTargets.IndexOf(Light);
                var index = (currentIndex + delta + targetCount) % targetCount;
                var nextTarget = lightTargets.ElementAt(index);

                // Must run before UpdateLight, because MoveIdentify uses Light as the light to
                // move identify away from.
                MoveIdentify(nextTarget);
                UpdateLight(nextTarget);

                UpdateControls();
            }
            catch (System.Exception)
            {
                // Any exception is caught here and goes to Debugger.Break; Light and the controls
                // are left as they were.
                System.Diagnostics.Debugger.Break();
            }
        }

        private void MoveIdentify(ILight nextLight)
        {
            // Nothing is moved unless the light being left has identify active.
            if (!Light.IsIdentifyActive)
                return;

            LightIdentifyHelper.MoveIdentify(Light, nextLight);
        }

        private async void TheftAlarmButtonClickedHandler()
        {
            // Arming needs the theft alarm popup to return PopupResult.Delete; any other result
            // cancels it. Disarming is sent without asking.
            var setAlarm = !CachedLight.IsArmed.Value;
            if (setAlarm)
            {
                var popup = new TheftAlarmPopup();
                var result = await SelmerelNavigation.Current.ShowPopup(popup);
                if (result != PopupResult.Delete)
                    return;
            }

            // The alarm state goes to the light as 1 for armed and 0 for disarmed.
            LightCommandSender.TheftAlarm(Light.Uuid, setAlarm ? 1 : 0);

            CachedLight.IsArmed = setAlarm;

            _theftAlarmButton.IsSelected = setAlarm;

            Tiamat.Track(Tiamat.Events.LightDetail_TheftAlarmChanged);
        }

        private void StandbyButtonClickedHandler()
        {
            // Toggles from the cached standby state, then updates the light, DataService, the
            // cache and the button, in that order.
            var setStandby = !CachedLight.IsStandby.Value;
            LightCommandSender.Standby(Light.Uuid, setStandby ? 1 : 0);

            DataService.Instance.UpdateLightStandby(Light.Uuid, setStandby);
            CachedLight.IsStandby = setStandby;

            _standbyButton.IsSelected = setStandby;

            Tiamat.Track(Tiamat.Events.LightDetail_StandbyChanged);
        }

        private void PowerButtonClickedHandler()
        {
            // The power button hides itself at once. Later refreshes decide its visibility from
            // Light.IsPoweredOn, not from this cache value.
            LightCommandSender.Power(Light.Uuid);

            CachedLight.IsPoweredOn = true;
            _powerButton.IsVisible = false;

            Tiamat.Track(Tiamat.Events.LightDetail_PowerButtonHit);
        }

        private void RuntimeComboBoxValueChangedHandler()
        {
            // The runtime value is cached first and then sent.
            CachedLight.Runtime = _runtimeComboBox.Value;
            LightCommandSender.LedRuntime(Light.Uuid, _runtimeComboBox.Value);

            Tiamat.Track(Tiamat.Events.LightDetail_RuntimePopupValueChanged);
        }

        private void LockUiButtonClickedHandler(object sender, System.EventArgs e)
        {
            long[] uuids = { Light.Uuid };
            // Requests an unlock when the light has silent alarm on and is armed, and a lock in
            // every other case. UpdateControls picks the button text from the cached fields of the
            // same names.
            var lock_ui = !(Light.AlarmSilent == silent_state_t.SilentOn && Light.IsArmed);
            AlarmHelper.SetControlPanelLock(lock_ui, uuids);
        }
#endregion

#region Timer
private void StartRefreshTimer()
        {
            // The first tick comes after 1000 ms, then every _currentInterval. Each tick returns
            // early while Light is null.
            _refreshLightTimer = new Timer(obj =>
            {
                    if (Light == null)
                        return;

                    // UpdateControls touches UI elements, so it is posted to the main thread. The
                    // board info request below runs on the timer thread.
                    SelmerelMainThread.BeginInvokeOnMainThread(() => { UpdateControls(); });

                    RequestLightInfo();
                }, null, 1000, _currentInterval);
        }

        private void StopRefreshTimer()
        {
            _refreshLightTimer?.Dispose();
            _refreshLightTimer = null;
        }

        private void RequestLightInfo()
        {
            // No board info is requested, and the period stays as it is, while CoreService reports
            // HighPriority.
            if (CoreService.Current.HighPriority)
                return;

            // One BoxCommand per board info entry, all aimed at this light's target and sent
            // together in a single batch at the end.
            var target = TargetFactory.Create(Light.Uuid);

            var commands = new List<BoxCommand>();
            BoxCommand cmd1 = new BoxCommand();
            cmd1.AddTarget(target);
            // "X2" writes the value as two hex digits: 1 becomes "01" and 14 becomes "0E".
            cmd1.AddParam((int)Parameter.LightBoardInfo, $"{0x01:X2}");
            commands.Add(cmd1);

            BoxCommand cmd2 = new BoxCommand();
            cmd2.AddTarget(target);
            cmd2.AddParam((int)Parameter.LightBoardInfo, $"{0x02:X2}");
            commands.Add(cmd2);

            BoxCommand cmd3 = new BoxCommand();
            cmd3.AddTarget(target);
            cmd3.AddParam((int)Parameter.LightBoardInfo, $"{0x0E:X2}");
            commands.Add(cmd3);

            // These two extra entries are polled only while the service info panel is open.
            if (_serviceInfo.IsVisible)
            {
                BoxCommand cmd4 = new BoxCommand();
                cmd4.AddTarget(target);
                cmd4.AddParam((int)Parameter.LightBoardInfo, $"{0x03:X2}");
                commands.Add(cmd4);

                BoxCommand cmd5 = new BoxCommand();
                cmd5.AddTarget(target);
                cmd5.AddParam((int)Parameter.LightBoardInfo, $"{0x04:X2}");
                commands.Add(cmd5);
            }

            // Opening or closing the panel takes effect on the next tick: the period switches
            // between 1000 and 2000 ms here.
            var interval = _serviceInfo.IsVisible ? SERVICE_INFO_INTERVAL : GENERAL_INTERVAL;
            ChangeTimerInterval(interval);

            CoreService.Current.SendCommandsBatch(commands);
        }

        private void ChangeTimerInterval(int interval)
        {
            if (_currentInterval == interval)
                return;

            // A due time of 0 makes the timer fire at once with the new period, so a newly opened
            // panel updates without waiting a full old interval.
            _refreshLightTimer.Change(0, interval);
            _currentInterval = interval;
        }
#endregion

#region Update controls

        /// <summary>
        /// Builds a plain-text report of general, battery, charger and radio data from Light.
        /// Labels are padded with spaces into columns for the fixed-width font. If any step throws,
        /// the exception goes to Tiamat, and the finally block still shows whatever text was built
        /// so far.
        /// </summary>
        private void BuildServiceInfoText()
        {
            var builder = new StringBuilder();

            try
            {
                var deviceName = "unknown";
                var product = ProductRepository.GetProduct(Light.ProdId, Light.HwRev);
                // If the product is not found, the name stays "unknown". For example, prod id 12
                // and serial 345 give "12-345(unknown)".
                deviceName = product?.Name ?? deviceName;

                var version = FirmwareVersion.CreateFromVersionNumber(Light.FirmwareVersionBuildNumber);
                var firmwareVersion = version.VersionStringUser;

                var serialNumber = $"{Light.ProdId}-{Light.SerialNumber}({deviceName})";
                var inputSelect = DmxInputSelect.FromInputSelectRaw(Light.InputSelectRaw).InputSelect;

#region General
                builder.AppendLine("General Info");

                builder.AppendLine($" Firmware Version   V{firmwareVersion}");
                builder.AppendLine($" Serial Number      {serialNumber}");
                // The mainboard temperature line is left out when the reading is exactly 150.
                if (Light.MainboardTemperature != 150)
                {
                    builder.AppendLine($" Mainboard Temp     {Light.MainboardTemperature:0.00} °C");
                }

                builder.AppendLine($" LED Temp           {Light.LedTemperature:0.00} °C");
#endregion

                builder.AppendLine();

#region Battery
                builder.AppendLine("Battery");
                if (!string.IsNullOrEmpty(Light.BatteryName))
                    builder.AppendLine($" Battery Name       {Light.BatteryName}");

                if (Light.CellCount > 0)
                    builder.AppendLine($" Cell count         {Light.CellCount}");

                // Capacity and charge readings are multiplied by 32 to give mWh; a raw value of
                // 100 shows as 3200 mWh.
                builder.AppendLine($" Design Capacity    {(int)Light.CapacityDesign * 32} mWh");
                builder.AppendLine($" Real Capacity      {(int)Light.CapacityMeasured * 32} mWh");
                builder.AppendLine($" Current charge     {(int)Light.Fuel * 32} mWh ({Light.BatteryLevel} %)");
                builder.AppendLine($" Cycles             {Light.BatteryWear}");
                // The battery temperature is divided by 128 and shown with one decimal; a raw 3200
                // shows as 25.0 °C.
                builder.AppendLine($" Temperature        {Light.BatteryTemperature / 128.0:0.0} °C");
                builder.AppendLine($" Terminal Voltage   {(int)Light.BatteryVolt} mV");

                if (Light.BatteryCurrent != 0)
                    builder.AppendLine($" Terminal Current    {(int)Light.BatteryCurrent} mA");

                if (Light.CellCount > 0)
                {
                    // Finds the lowest and highest of the first CellCount readings, but never more
                    // than the CellVoltage array holds. For cells at 3700, 3650 and 3720 mV this
                    // gives a minimum of 3650, a maximum of 3720 and a delta of 70.
                    int min = 5000;
                    int max = 0;

                    int count = System.Math.Min(Light.CellCount, Light.CellVoltage.Length);
                    for (var i = 0; i < count; i++)
                    {
                        if (Light.CellVoltage[i] > max)
                            max = Light.CellVoltage[i];

                        if (Light.CellVoltage[i] < min)
                            min = Light.CellVoltage[i];
                    }

                    builder.AppendLine($"   Cell delta       {max - min}  mV");
                    builder.AppendLine($"   Cell minimum     {min} mV");
                    builder.AppendLine($"   Cell maximum     {max} mV");
                    for (var i = 0; i < count; i++)
                    {
                        var voltage = Light.CellVoltage[i];
                        // Cell numbers start at 1 and use two digits, so the first cell prints as
                        // "01".
                        var cellString = (i + 1).ToString("D2");

                        builder.AppendLine($"   Cell {cellString}          {voltage} mV");
                    }
                }
#endregion

                builder.AppendLine();

#region Charger
                builder.AppendLine("Charger");
                builder.AppendLine($" AC connected       {(Light.IsOnAC ? "YES" : "NO")}");
                builder.AppendLine($" PSU voltage        {(int)Light.DcinVolt} mV");
                builder.AppendLine($" State              {Light.FormatChargerStateToString()}");
                builder.AppendLine($" Last Error         {Light.FormatChargerLastErrorToString()}");
                builder.AppendLine($" Blocked for        {Light.ChargerBlockedFor} s");
#endregion

                builder.AppendLine();

#region Radio
                builder.AppendLine("Radio");
                builder.AppendLine($" Signal strength    {Light.Rssi} dBm");
                builder.AppendLine($" Crystal deviation  {Light.RfDeviation:0.00} ppm");
                builder.AppendLine($" Input Select       {inputSelect}");
                builder.AppendLine($" CRMX installed     {(Light.IsCrmxInstalled ? "YES" : "NO")}");
                if (Light.IsCrmxInstalled)
                    builder.AppendLine($" CRMX Signal        {Light.CrmxSignalLevel}");
#endregion

                builder.AppendLine();
                builder.AppendLine();
            }
            catch (System.Exception e)
            {
                Tiamat.ShitHappens(e);
            }
            finally
            {
                // The & operator evaluates both checks. The log download button is shown only when
                // both the light and the bridge pass the 5.11.0 firmware check.
                var lightSupportsLog = Light.CheckFirmwareVersion(5, 11, 0);
                var bridgeSupportsLog = BridgeData.Current.CheckFirmwareVersion(5, 11, 0);
                var result = lightSupportsLog & bridgeSupportsLog;

                _serviceInfoDownloadLogButton.IsVisible = result;
                _serviceInfoLabel.Text = builder.ToString();
            }
        }

        /// <summary>
        /// Builds PWM settings from the cached high-speed, fps and frequency values, plus a flag
        /// taken from IsLeoFresnel.
        /// </summary>
        private PwmData CreatePwmData()
        {
            var highSpeed = CachedLight.PwmHighSpeed.Value;
            var fps = CachedLight.PwmFps.Value;
            var freq = CachedLight.PwmFreq.Value;
            var isZylo = Light.IsLeoFresnel();

            return new PwmData(isZylo, highSpeed, fps, freq);
        }

        /// <summary>
        /// The only place Light is set: from the constructor and from MoveToNextLight.
        /// </summary>
        private void UpdateLight(ILight light)
        {
            Light = light;
        }

        /// <summary>
        /// Rewrites every control from Light and the cache. It runs after construction, on every
        /// timer tick on the main thread, after a light switch and after some handlers. It ends by
        /// refreshing sets, DMX and PWM, and the service info text when its label is visible.
        /// </summary>
        private void UpdateControls()
        {
            var product = ProductRepository.GetProduct(Light.ProdId, Light.HwRev);
            // Product ids 38 and 46 set the isTitan and isBoltTwo flags. isBoltTwo hides the AC
            // failure row and is passed to the battery view.
            var isTitan = Light.ProdId == 38;
            var isBoltTwo = Light.ProdId == 46;

            _image.Update(Light);

            _dmxController.IsTitan = isTitan;

            _acFailureRow.IsVisible = !isBoltTwo;

            _turnBy180Control.IsToggled = CachedLight.TurnBy180.Value;

            // Turn by 180 needs a known product whose PixelCountAll is not 1, and the light must
            // pass CheckFirmwareVersion(5, 10, 16).
            var isTurnBy180Visible = product != null && product.PixelCountAll != 1;
            _turnBy180Row.IsVisible = isTurnBy180Visible && Light.CheckFirmwareVersion(5, 10, 16);
            // Chained assignment runs right to left, so the control and the label both copy the
            // row's visibility.
            _turnBy180Label.IsVisible = _turnBy180Control.IsVisible = _turnBy180Row.IsVisible;

            _pwmRow.IsVisible = Light.HasPwm;

            _enableBlueModeRow.IsVisible = BridgeData.Current.CheckFirmwareVersion_5_14_0() && Light.CheckFirmwareVersion_5_14_0();
            _enableBlueModeButton.IsToggled = CachedLight.EnableBlueModeByIR.Value;

            _fresnelBatteryPriorityComboBox.Value = CachedLight.IntExtBattMode.Value;
            _fresnelBatteryPriorityRow.IsVisible = Light.IsLeoFresnel();
            _fresnelBatteryPriorityLabel.IsVisible = _fresnelBatteryPriorityComboBox.IsVisible = _fresnelBatteryPriorityRow.IsVisible;

            _fresnelFanModeComboBox.Value = CachedLight.FanMode.Value;
            _fresnelFanModeRow.IsVisible = Light.IsFresnel();
            _fresnelFanModeLabel.IsVisible = _fresnelFanModeComboBox.IsVisible = _fresnelFanModeRow.IsVisible;

            _fresnelExtBatteryStatus.SetImage(ExternalBatteryStateHelper.StateToImage(CachedLight.ExtBattStatus.Value));
            _fresnelExtBatteryStatus.IsVisible = Light.IsLeoFresnel() && CachedLight.ExtBattStatus.Value != intext_batt_type_e.INTEXT_BATT_TYPE_NONE;

            _unbondBluetoothButton.IsVisible = CachedLight.BluetoothBonded.Value;

            _nameLabel.Text = Light.Name;
            _subtitleLabel.FormattedText = LightStatusTextFormatter.Get(Light);

            bool acConnected = Light.IsOnAC;
            int batteryLevel = Light.BatteryLevel;
            bool charging = Light.IsCharging;
            _batteryLevelView.Update(acConnected, charging, batteryLevel, isBoltTwo);

            _temperatureIcon.TemperatureHeightFactor = TemperatureIndicator.GetTemperatureHeightFactor(Light.LedTemperature, Light.ProdId);
            _temperatureIcon.Color = TemperatureIndicator.GetTemperatureColor(Light.LedTemperature, Light.ProdId);
            _temperatureIcon.IsVisible = TemperatureIndicator.IsHot(Light.LedTemperature, Light.ProdId);
            
            // Armed here means both the cached silent state is SilentOn and the cached IsArmed is
            // true; this picks the lock button text below.
            var alarmIsArmed = CachedLight.AlarmSilent.Value == silent_state_t.SilentOn && CachedLight.IsArmed.Value;
            bool hasAlarmDevice = Light.HasTheftAlarm || Light.IsNyxWithPowerStation();
            // The image and selected state are updated only when an alarm device exists; otherwise
            // the hidden button keeps its last state.
            _theftAlarmButton.IsVisible = hasAlarmDevice;
            if (hasAlarmDevice)
            {
                var filename = CachedLight.IsArmed.Value ? "icon_alarm_armed.png" : "icon_alarm_disarmed.png";
                _theftAlarmButton.ImageName = filename;
                _theftAlarmButton.IsSelected = CachedLight.IsArmed.Value;
            }

            _lockUIRow.IsVisible = BridgeData.Current.CheckFirmwareVersion_5_14_0() && Light.CheckFirmwareVersion_5_14_0() && (Light.HasTheftAlarm || Light.IsNyxWithPowerStation());
            // Reads the alarm button's selected state set just above, so it must stay after the
            // alarm block.
            _lockUIButton.IsEnabled = !_theftAlarmButton.IsSelected;
            _lockUIButton.Text = alarmIsArmed ? Localization.Current.todo_unlock_control_panel : Localization.Current.todo_lock_control_panel;

            _standbyButton.IsSelected = CachedLight.IsStandby.Value;

            // Power/Standby/Firmware
            if (!Light.IsPoweredOn)
            {
                // When powered off, only the power button shows. When powered on, standby and
                // firmware show and power hides.
                _powerButton.IsVisible = true;
                _firmwareLabel.IsVisible = false;
                _standbyButton.IsVisible = false;
            }
            else
            {
                _standbyButton.IsVisible = true;
                _firmwareLabel.IsVisible = true;
                _powerButton.IsVisible = false;
            }

            _runtimeComboBox.Value = CachedLight.Runtime.Value;

            _identifyButton.IsSelected = Light.IsIdentifyActive;
            // Shows the user-facing firmware version followed by the battery cycle count from
            // BatteryWear.
            _firmwareLabel.Text = $"V{FirmwareVersion.CreateFromVersionNumber(Light.FirmwareVersionBuildNumber).VersionStringUser}, {Localization.Current.lights_battery_cycles} {Light.BatteryWear}";

            _dbmLabel.Text = Light.FormatDbmString();

            _masterPinWarningBanner.IsVisible = Light.IsOwnerPinDefault;

            _crmxUnpairButton.IsEnabled = Light.IsCrmxPaired;
            _crmxUnpairButton.IsVisible = Light.IsCrmxInstalled;
            // An installed but unpaired CRMX shows a disabled button with the not-paired text.
            _crmxUnpairButton.Text = _crmxUnpairButton.IsEnabled ? Localization.Current.reset_lights_crmx_unpair : Localization.Current.lights_crmx_not_paired;

            // Sets, DMX and PWM each refresh in their own method. UpdateDmxControls gets the
            // product looked up at the top, so the lookup is not repeated.
            UpdateSetsControls();
            UpdateDmxControls(product);
            UpdatePwmControls();
            // Control, label and row share one visibility: a Fresnel light where both the bridge
            // and the light pass the 5.14.0 firmware check.
            _dmxFan.IsVisible = _dmxFanLabel.IsVisible = _dmxFanRow.IsVisible = 
                BridgeData.Current.CheckFirmwareVersion_5_14_0() && Light.CheckFirmwareVersion_5_14_0() && Light.IsFresnel();
            _dmxFan.Fan = CachedLight.FanByDmx.Value;

            // Keeps an open panel's text current on each refresh without the user reopening it.
            if (_serviceInfoLabel.IsVisible)
                BuildServiceInfoText();
        }

        private void UpdatePwmControls()
        {
            // Passes the cached PWM values to the button with three true flags.
            var pwmData = CreatePwmData();
            _pwmButton.Update(pwmData, true, true, true);
        }

        /// <summary>
        /// Pushes the product's pixel counts and the cached DMX values into the controller. An
        /// unknown product gets one pixel for quarter, half and all, hides the input select, shows
        /// the warning banner, and passes -2 as the input select mode.
        /// </summary>
        private void UpdateDmxControls(Product product)
        {
            _dmxController.HasFan = Light.IsFresnel();
            var quarterPixels = 1;
            var halfPixels = 1;
            var allPixels = 1;
            var inputSelectMode = -2;

            if (product != null)
            {
                _productWarningBanner.IsVisible = false;

                quarterPixels = product.PixelCountQuarter;
                halfPixels = product.PixelCountHalf;
                allPixels = product.PixelCountAll;

                _dmxController.UpdateInputSourceIcons(product.HasXLR, Light.IsCrmxInstalled);
                _dmxInputSelectImageComboBox.IsVisible = true;
                inputSelectMode = DmxInputSelect.FromInputSelectRaw(CachedLight.DmxInputSelect.Value).InputSelect;
                // The raw cached input select value is first turned into a mode by
                // DmxInputSelect.FromInputSelectRaw.
                if (inputSelectMode == 8)
                {
                    inputSelectMode = 10; // reuse same position
                }
            }
            else
            {
                _productWarningBanner.IsVisible = true;
                _productWarningBanner.Text = $"Unknown lamp: prodid={Light.ProdId}, hwrev={Light.HwRev}";

                _dmxInputSelectImageComboBox.IsVisible = false;
            }

            _dmxController.SetPixelsCount(quarterPixels, halfPixels, allPixels);

            // A live INSTANT strobe on the light always wins. Otherwise the cached strobe is used
            // only when allPixels is above 1, and OFF is used when it is not; an unknown product,
            // with allPixels 1, gets OFF.
            var strobe = Light.DmxStrobe == DmxStrobe.INSTANT ? DmxStrobe.INSTANT : allPixels > 1 ? CachedLight.DmxStrobe.Value : DmxStrobe.OFF;
            var dmxAddress = CachedLight.DmxAddress.Value;
            DmxPixels dmxPixels = CachedLight.DmxPixels.Value;
            var dmxTable = CachedLight.DmxTable.Value;
            DmxFan dmxFan = CachedLight.FanByDmx.Value;
            var dmxFailure = CachedLight.DmxFail.Value;
            var dmxDimmer = CachedLight.DmxDimmer.Value;
            var dmxAcFailure = CachedLight.DmxAcFailure.Value;

            // The address and every other value except strobe come straight from the cache.
            _dmxController.UpdateDmxData(dmxAddress, dmxPixels, strobe, dmxFan, dmxTable, inputSelectMode, dmxFailure, dmxDimmer, dmxAcFailure);
        }

        /// <summary>
        /// Brings the set views in line with the light's non-zero set addresses. An address with no
        /// matching target is skipped. A known address reuses its view or adds a new one. Views
        /// whose address is no longer active are removed from both the list and the stack, and the
        /// section hides when no views remain.
        /// </summary>
        private void UpdateSetsControls()
        {
            var activeSetAddresses = Light.SetAddr.Where(x => x > 0).ToArray();
            var activeTargets = new List<int>();
            foreach (int address in activeSetAddresses)
            {
                var target = DataService.Instance.FindTarget(x => x.SetAddress == address);

                if (target == null)
                    continue;

                // A repeated address in SetAddr finds the view made for its first occurrence and
                // just updates it, so no duplicate view is added.
                var view = _setViews.FirstOrDefault(x => x.Target.SetAddress == address);
                if (view == null)
                {
                    view = new OneLightSetView(target, Light);
                    _setViews.Add(view);
                    _setsStack.Children.Add(view);
                }
                else
                {
                    view.Update(Light);
                }

                activeTargets.Add(address);
            }

            // Views are collected first and removed in a second loop, because _setViews cannot be
            // changed while it is being enumerated.
            var viewsForRemove = new List<OneLightSetView>();
            foreach (var view in _setViews)
            {
                if (!activeTargets.Contains(view.Target.SetAddress))
                    viewsForRemove.Add(view);
            }

            foreach (var view in viewsForRemove)
            {
                _setViews.Remove(view);
                _setsStack.Children.Remove(view);
            }

            // The section, header included, is hidden while the light belongs to no known set.
            _setsStack.IsVisible = _setViews.Count > 0;
        }

#endregion
    }
}
