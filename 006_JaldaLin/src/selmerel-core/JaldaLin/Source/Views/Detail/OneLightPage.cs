/*
 * Shows and edits the state of a single light: a header with image, name, connection, battery,
 * temperature and the power, standby, theft alarm and identify buttons, then a service-info panel,
 * the sets the light belongs to, reset and unpair actions, DMX settings and anti-flicker settings.
 * A user action sends a command through a helper class and writes the same value into a per-light
 * LightCache, and UpdateControls then redraws the controls from the light object and that cache.
 * While the page is shown, a timer redraws the controls on the main thread and sends a batch of
 * info requests, polling faster while the service info is open. The constructor must set the light
 * before building the controls and build them before wiring the DMX handlers. The previous and
 * next buttons swap the light in place and redraw the same controls.
 */
using JaldaLin.Luminaire;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Details for one light
    /// </summary>
    public class OneLightPage : BaseLightsDetailsPage
    {
        /// <summary>
        /// Refresh period in milliseconds, used while the service info panel is open.
        /// </summary>
        private const int SERVICE_INFO_INTERVAL = 1000;
        /// <summary>
        /// Refresh period in milliseconds, used otherwise; every new timer also starts with this
        /// period.
        /// </summary>
        private const int GENERAL_INTERVAL = 2000;

        /// <summary>
        /// The light currently shown; UpdateLight replaces it in place when the user steps to
        /// another light, so each handler acts on whichever light is current when it runs.
        /// </summary>
        private ILight Light
        {
            get;
            set;
        }

        /// <summary>
        /// Looks the cache entry up again on each access, keyed by the current Light, so after a
        /// light switch reads and writes go to the new light's entry without extra bookkeeping.
        /// </summary>
        private LightCache CachedLight
        {
            get
            {
                var light = _cacheStorage2[Light];
                return light;
            }
        }

        /// <summary>
        /// The current timer interval:
        /// 1. 1 second, while the service info is visible.
        /// 2. 2 seconds, when the service info is not visible.
        /// </summary>
        private int _currentInterval = GENERAL_INTERVAL;

        /// <summary>
        /// Created in StartRefreshTimer and disposed in StopRefreshTimer, so it exists only between
        /// OnAppearing and OnDisappearing.
        /// </summary>
        private SelmerelTimer _refreshLightTimer;

        private StackLayout _content;
        private LightImageView _image;
        private SelmerelImageButton _powerButton;
        private SelmerelImageButton _theftAlarmButton;
        private SelmerelImageButton _standbyButton;
        private SelmerelImageButton _identifyButton;

        private Label _subtitleLabel;
        private Label _firmwareLabel;
        private Label _dbmLabel;
        private Label _nameLabel;

        private TextButton _crmxUnpairButton;
        private TextButton _unbondBluetoothButton;

        private TemperatureIcon _temperatureIcon;
        private BatteryView _batteryLevelView;

        private LightWarningBanner _productWarningBanner;
        private LightWarningBanner _masterPinWarningBanner;

        private StackLayout _serviceInfo;
        private TextButton _serviceInfoDownloadLogButton;
        private Label _serviceInfoLabel;

        private RuntimeComboBox _runtimeComboBox;

        /// <summary>
        /// Vertical list with a header row followed by one LightDetailsSetView per set;
        /// UpdateSetsControls hides it when there are no sets.
        /// </summary>
        private StackLayout _setsStack;
        /// <summary>
        /// Tracks the set views added to _setsStack (not its header), so UpdateSetsControls can
        /// find, update and remove them by set address.
        /// </summary>
        private List<LightDetailsSetView> _setViews;

        private ElementGrid _elementGrid;
        private DmxInputSelectImageComboBox _dmxInputSelectImageComboBox;
        /// <summary>
        /// Created last in CreateGridControls from the DMX widgets built there; it raises the
        /// change events wired in InitDmxHandlers and receives its values in UpdateDmxControls.
        /// </summary>
        private DmxController _dmxController;

        private ElementGridRow _pwmRow;
        private DoubleLabel _pwmLabel;
        private LightPwmButton _pwmButton;

        private ElementGridRow _acFailureRow;
        private DoubleLabel _acFailureLabel;
        private DmxAcFailureComboBox _acFailureControl;

        private ElementGridRow _turnBy180Row;
        private DoubleLabel _turnBy180Label;
        private SwitchButton _turnBy180Control;

        private Grid _runtimeTemperatureGrid;

        private LightHeader _header;

        /// <summary>
        /// Per-light cache of the settings this page has sent; read and written through
        /// CachedLight.
        /// </summary>
        private readonly LightsCacheStorage _cacheStorage2 = new LightsCacheStorage();

        public OneLightPage(ILight light)
        {
            // Light must be set first, because building the header reads its LED temperature and
            // product id, and building the reset controls reads its Bluetooth state.
            UpdateLight(light);
            CreateContent();
            // Fills every control for the first time, so it needs all the fields that
            // CreateContent creates.
            UpdateControls();

            // Wired after the first UpdateControls and only once _dmxController exists, which
            // CreateGridControls creates.
            InitDmxHandlers();
        }

        /// <summary>
        /// Each handler follows the same pattern: store the new value in the cache entry of the
        /// current light, then send the matching command to that light's Uuid. Writing the cache
        /// keeps the control at the chosen value when the next refresh redraws it.
        /// </summary>
        private void InitDmxHandlers()
        {
            _dmxController.AddressChanged += address =>
            {
                CachedLight.DmxAddress = address;
                DmxHelper.SendDmxAddressCommand(Light.Uuid, address);
            };

            _dmxController.ProfileChanged += (pixels, strobe, table) =>
            {
                // Only the known parts of the profile are cached; an Unknown part leaves the
                // cached value as it was.
                if (pixels != DmxPixels.Unknown)
                    CachedLight.DmxPixels = pixels;
                if (strobe != DmxStrobe.Unknown)
                    CachedLight.DmxStrobe = strobe;
                if (table != DmxTable.Unknown)
                    CachedLight.DmxTable = table;

                // The command receives all three values as they came in, including any Unknown
                // part.
                DmxHelper.SendDmxProfileCommand(Light.Uuid, pixels, strobe, table);
            };

            _dmxController.FailureChanged += failure =>
            {
                CachedLight.DmxFail = failure;
                DmxHelper.SendDmxFailureCommand(Light.Uuid, failure);
            };

            _dmxController.AcFailureChanged += acFailure =>
            {
                CachedLight.DmxAcFailure = acFailure;
                DmxHelper.SendDmxACFailureCommand(Light.Uuid, acFailure);
            };

            _dmxController.DimmerChanged += dimmer =>
            {
                CachedLight.DmxDimmer = dimmer;
                DmxHelper.SendDmxDimmerCurveCommand(Light.Uuid, dimmer);
            };

            _dmxController.InputSelectChanged += mode =>
            {
                CachedLight.DmxInputSelect = mode;
                DmxHelper.SendDmxInputSelect(Light.Uuid, mode);
            };
        }

        /// <summary>
        /// Builds the page top to bottom; each helper appends to _content, so the order of these
        /// calls is the order of the sections on screen.
        /// </summary>
        private void CreateContent()
        {
            // The page title uses the localized all-lights text.
            Title = Localization.Current.target_all_lights;

            _content = new StackLayout
            {
                Padding = App.Sizes.Spacing,
                Spacing = App.Sizes.Spacing,
                BackgroundColor = App.Colors.DefaultBackgroundColor,
            };

            CreateHeader();
            CreateWarningBanners();
            CreateServiceInfoControls();
            CreateSetsInfoControls();
            CreateResetControls();
            CreateGridControls();
            CreateChangePinControl();

            Content = _content;
        }

        /// <summary>
        /// Lays out an 8-column, 3-row grid. The image covers columns 0–1 of rows 0–1 with the
        /// previous and next buttons under it, and the info block spans columns 2–6 of rows 0–1.
        /// Row 2 holds the input select, theft alarm, power, the runtime/temperature pair over
        /// columns 5–6, and the battery view. Column 7 holds identify in row 0 and standby in row
        /// 1.
        /// </summary>
        private void CreateHeader()
        {
            // create header
            _header = new LightHeader(cols: 8, rows: 3, spacing: App.Sizes.Spacing);
            _content.Children.Add(_header);

            // image
            _image = new LightImageView(false)
            {
                Margin = App.Sizes.Spacing * 1.5,
            };
            // Tapping the image toggles the light's selection (see ImageClickedHandler).
            _image.Clicked += ImageClickedHandler;

            _header.Children.Add(_image);
            Grid.SetColumnSpan(_image, 2);
            Grid.SetRowSpan(_image, 2);

            var prevButton = new SelmerelImageButton("ic_fa_angle_double_left.png");
            var nextButton = new SelmerelImageButton("ic_fa_angle_double_right.png");
            // Both buttons call MoveToNextLight, with -1 and +1.
            prevButton.Clicked += PrevButtonClickedHandler;
            nextButton.Clicked += NextButtonClickedHandler;

            _header.Children.Add(prevButton, 0, 2);
            _header.Children.Add(nextButton, 1, 2);

            // divider
            var divider = new BoxView
            {
                BackgroundColor = App.Colors.DefaultBackgroundColor,
                WidthRequest = App.Sizes.Spacing / 2,
                HorizontalOptions = LayoutOptions.Start,
            };

            // A thin strip at the start of column 2, spanning all three rows, separating the image
            // column from the rest.
            _header.Children.Add(divider, 2, 0);
            Grid.SetRowSpan(divider, 3);

            // dmx input select
            _dmxInputSelectImageComboBox = new DmxInputSelectImageComboBox
            {
                Margin = new Thickness(App.Sizes.Spacing / 2, 0, 0, 0),
            };

            _header.Children.Add(_dmxInputSelectImageComboBox, 2, 2);

            // theft alarm
            _theftAlarmButton = new SelmerelImageButton();
            _theftAlarmButton.Clicked += TheftAlarmButtonClickedHandler;

            // power
            _powerButton = new SelmerelImageButton("icon_poweron.png");
            // The power button only switches the light on; UpdateControls shows it only while the
            // light reports that it is off.
            _powerButton.Clicked += PowerButtonClickedHandler;

            _header.Children.Add(_theftAlarmButton, 3, 2);
            _header.Children.Add(_powerButton, 4, 2);
            // runtime
            _runtimeComboBox = new RuntimeComboBox();
            _runtimeComboBox.ValueChanged += RuntimeComboBoxValueChangedHandler;

            // stand by
            _standbyButton = new SelmerelImageButton("icon_power_standby.png");
            _standbyButton.Clicked += StandbyButtonClickedHandler;

            // identify button
            _identifyButton = new SelmerelImageButton("icon_identify.png");
            _identifyButton.Clicked += IdentifyButtonClickedHandler;

            // info
            var infoGrid = new Grid
            {
                Padding = new Thickness(App.Sizes.Spacing, App.Sizes.Spacing),
                Margin = new Thickness(App.Sizes.Spacing, 0, 0, 0),
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Star},
                    new RowDefinition {Height = GridLength.Star},
                    new RowDefinition {Height = GridLength.Star},
                }
            };

            _header.Children.Add(_standbyButton, 7, 1);

            _header.Children.Add(_identifyButton, 7, 0);

            // The info block stacks the name, the connection subtitle, and a bottom row shared by
            // the firmware label and the signal label.
            infoGrid.Children.Add(_nameLabel = new SelmerelLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.Silver,
            });
            infoGrid.Children.Add(_subtitleLabel = new SelmerelLabel
            {
                VerticalTextAlignment = TextAlignment.Center,
            }, 0, 1);
            infoGrid.Children.Add(_firmwareLabel = new SelmerelLabel
            {
                VerticalTextAlignment = TextAlignment.End,
                FontSize = App.Sizes.Micro,
                TextColor = Color.Silver,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center,
            }, 0, 2);
            // Same cell as the firmware label; end alignment keeps the signal text on the right
            // and the firmware text on the left.
            infoGrid.Children.Add(_dbmLabel = new SelmerelLabel
            {
                VerticalTextAlignment = TextAlignment.End,
                FontSize = App.Sizes.Micro,
                TextColor = Color.Silver,
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center,
            }, 0, 2);


            // Tapping anywhere in the info block opens the rename popup.
            var infoGridTouch = new TouchEffect();
            infoGridTouch.Clicked += ChangeLightNameHandler;
            infoGrid.Effects.Add(infoGridTouch);

            _header.Children.Add(infoGrid, 2, 0);
            Grid.SetColumnSpan(infoGrid, 5);
            Grid.SetRowSpan(infoGrid, 2);

            // battery level
            _batteryLevelView = new BatteryView(ShowServiceInfoHandler)
            {
                Margin = App.Sizes.Spacing,
            };

            // temperature
            _temperatureIcon = new TemperatureIcon
            {
                WidthRequest = _header.RowDefinitions[0].Height.Value,
                IsVisible = false,
                TemperatureHeightFactor = TemperatureIndicator.GetTemperatureHeightFactor(Light.LedTemperature, Light.ProdId),
                Color = TemperatureIndicator.GetTemperatureColor(Light.LedTemperature, Light.ProdId),
            };
            // Tapping the icon shows the temperature alert for the current light. The icon starts
            // hidden, and UpdateControls shows it only when TemperatureIndicator.IsHot is true for
            // the LED temperature.
            _temperatureIcon.Clicked += TemperatureIconClickedHandler;

            // Two columns: the runtime combo box, whose width OnSizeAllocated later sets, and the
            // temperature icon at auto width.
            _runtimeTemperatureGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition(),
                    new ColumnDefinition{ Width = GridLength.Auto},
                },
                HorizontalOptions = LayoutOptions.End,
            };

            _header.Children.Add(_runtimeTemperatureGrid, 5, 2);
            Grid.SetColumnSpan(_runtimeTemperatureGrid, 2);

            _runtimeTemperatureGrid.Children.Add(_runtimeComboBox, 0, 0);
            _runtimeTemperatureGrid.Children.Add(_temperatureIcon, 1, 0);

            _header.Children.Add(_batteryLevelView, 7, 2);
        }

        private void TemperatureIconClickedHandler()
        {
            App.Current.ShowLightTemperatureAlert(Light);
        }

        /// <summary>
        /// The product banner has no tap action and gets its text in UpdateDmxControls when the
        /// product is unknown. The master pin banner opens the pin popup and UpdateControls shows
        /// it while the light still has its default owner pin.
        /// </summary>
        private void CreateWarningBanners()
        {
            // create product info warning banner
            _productWarningBanner = new LightWarningBanner(null);
            _content.Children.Add(_productWarningBanner);

            // create master pin warning banner
            _masterPinWarningBanner = new LightWarningBanner(ShowMasterPinHandler)
            {
                Text = Localization.Current.lights_master_pin_not_set,
            };
            _content.Children.Add(_masterPinWarningBanner);
        }

        /// <summary>
        /// Builds the panel hidden: a header row with hide and share buttons, a row with the log
        /// download button across both columns, and an auto-height row for the text built by
        /// BuildServiceInfoText.
        /// </summary>
        private void CreateServiceInfoControls()
        {
            _serviceInfo = new StackLayout
            {
                IsVisible = false,
            };

            // header
            var grid = new Grid
            {
                Padding = App.Sizes.Spacing,
                BackgroundColor = App.Colors.DarkGrayColor,
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = GridLength.Star,
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star,
                    }
                },
            };
            _serviceInfo.Children.Add(grid);

            // labels
            int row = 0;

            // label 1
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = App.Sizes.StandardHeight,
            });

            var headerLabel = new TextButton
            {
                Text = Localization.Current.lights_hide_service_info,
                VerticalOptions = LayoutOptions.Center,
            };
            headerLabel.Clicked += HideServiceInfoButtonClickedHandler;
            grid.Children.Add(headerLabel, 0, row);

            // The share icon differs between iOS and the other platforms.
            var shareButton = new SelmerelImageButton
            {
                Source = ResourceHelper.GetImageSource((Device.RuntimePlatform == "iOS" ? "ic_action_share_ios.png" : "ic_action_share.png")),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
            };
            // Shares whatever text the label shows at that moment.
            shareButton.Clicked += ServiceInfoShareButtonClickedHandler;
            grid.Children.Add(shareButton, 1, row);

            // label 2
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = App.Sizes.StandardHeight,
            });
            // row tracks the grid row being filled; it advances after each new row definition is
            // added.
            row++;

            _serviceInfoDownloadLogButton = new TextButton
            {
                Text = LocalizationTodo.TODO("Download log file"),
                VerticalOptions = LayoutOptions.Center,
            };
            _serviceInfoDownloadLogButton.Clicked += ServiceInfoDownloadButtonClickedHandler;
            grid.Children.Add(_serviceInfoDownloadLogButton, 0, row);
            Grid.SetColumnSpan(_serviceInfoDownloadLogButton, 2);

            // label 
            grid.RowDefinitions.Add(new RowDefinition
            {
                Height = GridLength.Auto,
            });
            row++;

            // A fixed-width font keeps the space-padded columns of the service text aligned.
            _serviceInfoLabel = new SelmerelLabel
            {
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Silver,
                Margin = App.Sizes.Spacing,
                FontFamily = Device.RuntimePlatform == Device.Android
                            ? "monospace"
                            : "courier",
            };
            grid.Children.Add(_serviceInfoLabel, 0, row);
            Grid.SetColumnSpan(_serviceInfoLabel, 2);

            _content.Children.Add(_serviceInfo);
        }

        /// <summary>
        /// Builds only the header; UpdateSetsControls adds and removes the set rows.
        /// </summary>
        private void CreateSetsInfoControls()
        {
            _setViews = new List<LightDetailsSetView>();

            _setsStack = new StackLayout
            {
                Spacing = 0,
            };

            // header
            var headerLabel = new DoubleLabel
            {
                Text = Localization.Current.targets_sets,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = App.Colors.TextColor,
                Margin = new Thickness(10.0),
            };

            var header = new Grid
            {
                BackgroundColor = App.Colors.DarkGrayColor,
                HorizontalOptions = LayoutOptions.Fill,
            };
            header.Children.Add(headerLabel);

            _setsStack.Children.Add(header);

            _content.Children.Add(_setsStack);
        }

        /// <summary>
        /// Two auto-height rows: reset and CRMX unpair side by side, and under them the Bluetooth
        /// unbond button across both columns.
        /// </summary>
        private void CreateResetControls()
        {
            var mainGrid = new Grid
            {
                ColumnSpacing = App.Sizes.Spacing,
                RowSpacing = 0,
                BackgroundColor = App.Colors.DarkGrayColor,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition
                    {
                        Height = GridLength.Auto,
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Auto,
                    },
                },
            };

            var resetButton = new TextButton
            {
                Text = Localization.Current.reset_lights_button,
            };
            resetButton.Clicked += ResetButtonClickedHandler;
            mainGrid.Children.Add(resetButton);

            _crmxUnpairButton = new TextButton();
            _crmxUnpairButton.Clicked += CrmxUnpairButtonClickedHandler;
            mainGrid.Children.Add(_crmxUnpairButton, 1, 0);

            _unbondBluetoothButton = new TextButton
            {
                IsVisible = Light.BluetoothBonded,
                Text = "Unbond Bluetooth",
                Margin = new Thickness(0, App.Sizes.Spacing, 0, 0)
            };
            // The unbond button is placed on the page and wired only for ESP32-based product keys;
            // for other products it is created but not placed.
            if (ProductId.IsEsp32(new ProductKey(Light.ProdId, Light.HwRev)))
            {
                _unbondBluetoothButton.Clicked += UnbondBluetoothHandler;
                mainGrid.Children.Add(_unbondBluetoothButton, 0, 1);
                Grid.SetColumnSpan(_unbondBluetoothButton, 2);
            }

            _content.Children.Add(mainGrid);
        }

        private void CreateGridControls()
        {
            // ElementGrid is created with 11, matching rows 0 to 10 handed out below: header,
            // address, pixels, strobe, table, search, failure, dimmer curve, mains failure, turn
            // by 180 and PWM.
            _elementGrid = new ElementGrid(11)
            {
                BackgroundColor = App.Colors.DarkGrayColor,
                Padding = new Thickness(App.Sizes.Spacing, 0)
            };

            int row = 0;

            var headerLabel = new SelmerelLabel
            {
                TextColor = Color.Silver,
                Text = Localization.Current.lights_dmx_settings_header,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalTextAlignment = TextAlignment.Center,
                HeightRequest = App.Sizes.StandardHeight,
            };

            // row is post-incremented in each AddElementControls call, so each call takes the
            // current index and the next call gets the one after it.
            _elementGrid.AddElementControls(row++, 0, headerLabel);

            // Address Select
            DoubleLabel addressName = CreateLabel(Localization.Current.lights_dmx_address);
            var customEntry = new DmxAddressCustomEntry
            {
                SelectAllOnFocus = true,
                IsBorderVisible = true,
                BackgroundColor = App.Colors.GrayColor,
                TextColor = Color.White,
                WidthRequest = 100d,
                Keyboard = Keyboard.Numeric,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Start
            };

            // The entry sits in the first of three equal columns, so it takes a third of the cell
            // width.
            Grid gridAddress = new Grid();
            gridAddress.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridAddress.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridAddress.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridAddress.Children.Add(customEntry);
            _elementGrid.AddElementControls(row++, addressName, gridAddress);

            DoubleLabel profileName = CreateLabel(Localization.Current.dmx_settings_pixels_title);
            DmxPixelsControl pixelsControl = new DmxPixelsControl();
            // This row index is reserved, but nothing is added to it here; the pixels control, its
            // label and the index are handed to DmxController, which places them.
            int profilePixelControlsRow = row++;

            // Strobe Mode
            DoubleLabel strobeName = CreateLabel(Localization.Current.lights_dmx_strobe);
            DmxStrobeControl strobeControl = new DmxStrobeControl();
            _elementGrid.AddElementControls(row++, strobeName, strobeControl);

            // Colour Mode
            DoubleLabel tableName = CreateLabel(Localization.Current.lights_dmx_table);
            DmxTableComboBox tableControl = new DmxTableComboBox();
            _elementGrid.AddElementControls(row++, tableName, tableControl);

            // The lambda reads _dmxController at click time, so it can use the controller created
            // further down in this method.
            DmxSearchButton searchButton = new DmxSearchButton(() =>
            {
                _dmxController.SearchProfile();
            });
            // An empty label keeps the label-plus-control layout for the search row.
            _elementGrid.AddElementControls(row++, CreateLabel(""), searchButton);

            // Mode
            DoubleLabel failName = CreateLabel(Localization.Current.lights_dmx_failure);
            var failureControl = new DmxFailureComboBox();
            _elementGrid.AddElementControls(row++, failName, failureControl);

            // Dim Curve
            DoubleLabel dimmerName = CreateLabel(Localization.Current.dmx_channel_dimmer_curve);
            DmxDimmerCurveComboBox dimmerControl = new DmxDimmerCurveComboBox();
            _elementGrid.AddElementControls(row++, dimmerName, dimmerControl);

            // DMX: Mains failure behaviour
            _acFailureLabel = CreateLabel(Localization.Current.lights_ac_fail);
            _acFailureControl = new DmxAcFailureComboBox();
            // The returned row is kept so that UpdateControls can hide it for ProdId 46.
            _acFailureRow = _elementGrid.AddElementControls(row++, _acFailureLabel, _acFailureControl);

            // Turn by 180° (firmware version >= 5.10.16)
            _turnBy180Label = CreateLabel(LocalizationTodo.TODO("Turn by 180°"));
            _turnBy180Control = new SwitchButton();
            _turnBy180Control.Toggled += TurnBy180ControlToggledHandler;
            // UpdateControls shows this row only when the light passes the 5.10.16 firmware check.
            _turnBy180Row = _elementGrid.AddElementControls(row++, _turnBy180Label, _turnBy180Control);

            // Anti-Flicker Button
            _pwmLabel = CreateLabel(Localization.Current.lights_pwm_freq);
            _pwmButton = new LightPwmButton();
            _pwmButton.Clicked += PwmButtonClickedHandler;

            _content.Children.Add(_elementGrid);
            // The row is kept so that UpdateControls can hide it for lights without PWM.
            _pwmRow = _elementGrid.AddElementControls(row++, _pwmLabel, _pwmButton);

            // Link DMX controller
            _dmxController = new DmxController(
                strobeControl, customEntry, tableControl, searchButton,
                _dmxInputSelectImageComboBox,
                failureControl, _acFailureControl, _elementGrid,
                (dimmerControl, dimmerName),
                (pixelsControl, profileName, profilePixelControlsRow));

            _dmxController.AX = true;
        }

        /// <summary>
        /// A single button that opens the same master pin popup as the master pin banner.
        /// </summary>
        private void CreateChangePinControl()
        {
            var grid = new Grid
            {
                BackgroundColor = App.Colors.DarkGrayColor,
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition
                    {
                        Width = GridLength.Star,
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Star,
                    },
                },
            };

            var changeMasterPin = new TextButton
            {
                Text = Localization.Current.lights_master_pin_change,
                HorizontalOptions = LayoutOptions.Start,
                Padding = new Thickness(20, 0, 20, 0),
            };

            changeMasterPin.Clicked += ShowMasterPinHandler;
            grid.Children.Add(changeMasterPin);

            _content.Children.Add(grid);
        }

        /// <summary>
        /// Shared style for the left-hand labels of the DMX grid.
        /// </summary>
        private DoubleLabel CreateLabel(string title)
        {
            return new DoubleLabel
            {
                Text = title,
                TextColor = Color.Silver,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Start,
            };
        }

        /// <summary>
        /// Flips the selection on the light object itself and redraws only the image.
        /// </summary>
        private void ImageClickedHandler()
        {
            Light.IsSelected = !Light.IsSelected;
            _image.Update(Light);
        }

        /// <summary>
        /// Nothing is sent unless the user confirms. After the reset is sent, the cache storage is
        /// reset and this light's entry is refilled with fixed defaults: address 1, profile strobe,
        /// standard table, freeze on failure, legacy dimmer, dark on mains failure, PWM high speed
        /// off, 0 fps and frequency 599.4. The controls therefore show the defaults right away
        /// instead of the values cached before the reset.
        /// </summary>
        private async void ResetButtonClickedHandler(object sender, EventArgs e)
        {
            var confirmBackToFactory = await DisplayConfirmationAlert(Localization.Current.lights_reset_headline, Localization.Current.lights_reset_text);
            if (!confirmBackToFactory)
                return;

            LightCommandHelper.SendResetLightsCommand(Light.Uuid);

            _cacheStorage2.ResetCache();
            CachedLight.DmxAddress = 1;
            CachedLight.DmxStrobe = DmxStrobe.Profile;
            CachedLight.DmxTable = DmxTable.Standard;
            CachedLight.DmxFail = DmxFailure.Freeze;
            CachedLight.DmxDimmer = DmxDimmerCurve.Legacy;
            CachedLight.DmxAcFailure = DmxAcFailure.Dark;
            CachedLight.PwmHighSpeed = false;
            CachedLight.PwmFps = 0;
            CachedLight.PwmFreq = 599.4f;

            UpdateControls();
        }

        /// <summary>
        /// Sends the unpair command only after confirmation; the next UpdateControls refreshes the
        /// button from Light.IsCrmxPaired.
        /// </summary>
        private async void CrmxUnpairButtonClickedHandler(object sender, EventArgs e)
        {
            var response = await DisplayConfirmationAlert(
                Localization.Current.lights_crmx_unpair_headline,
                Localization.Current.lights_crmx_unpair_text);
            if (!response)
                return;

            LightCommandHelper.SendUnpairCrmxLightsSettingsCommand(Light.Uuid);
        }

        /// <summary>
        /// After confirmation, sends the unbond command and marks the cache as not bonded;
        /// UpdateControls reads that flag and hides the button.
        /// </summary>
        private async void UnbondBluetoothHandler(object sender, EventArgs e)
        {
            var response = await DisplayConfirmationAlert(
                "Unbond Bluetooth",
                "Please confirm that you really want to unbond bluetooth of the light(s).");
            if (!response)
                return;

            LightCommandHelper.SendUnbondBluetoothLightCommand(Light.Uuid);
            CachedLight.BluetoothBonded = false;
            UpdateControls();
        }

        private void ServiceInfoShareButtonClickedHandler()
        {
            DependencyService.Get<INativeService>().ShareText(_serviceInfoLabel.Text);
        }

        /// <summary>
        /// Hands the current light to FileTransferHelper; the button is visible only when both
        /// firmware checks in BuildServiceInfoText pass.
        /// </summary>
        private void ServiceInfoDownloadButtonClickedHandler(object sender, EventArgs e)
        {
            FileTransferHelper.Run(Light);
        }

        /// <summary>
        /// Once the panel is hidden, the next RequestLightInfo leaves out the two extra requests
        /// and returns to the 2000 ms period; the text is cleared and is rebuilt the next time the
        /// panel is shown.
        /// </summary>
        private void HideServiceInfoButtonClickedHandler(object sender, EventArgs e)
        {
            _serviceInfo.IsVisible = false;
            _serviceInfoLabel.Text = string.Empty;
        }

        /// <summary>
        /// Shows the service info; invoked from the battery level view.
        /// Hiding it is handled in HideServiceInfoButtonClickedHandler().
        /// </summary>
        private void ShowServiceInfoHandler()
        {
            // The text is built before the panel becomes visible, so it never appears empty.
            BuildServiceInfoText();
            _serviceInfo.IsVisible = true;
        }

        /// <summary>
        /// Parameterless form, used as the master pin banner's callback.
        /// </summary>
        private async void ShowMasterPinHandler()
        {
            var popup = new LightMasterPinPopup(Light.Uuid);
            await popup.Show(App.CurrentPage);
        }

        /// <summary>
        /// Adapts the Clicked event signature to the parameterless overload.
        /// </summary>
        private void ShowMasterPinHandler(object sender, EventArgs evt)
        {
            ShowMasterPinHandler();
        }

        /// <summary>
        /// Enable/Disable "Turn by 180°".
        /// </summary>
        private void TurnBy180ControlToggledHandler(object sender, EventArgs e)
        {
            // Sends first, then caches, so the next refresh keeps the switch at this value.
            var turnBy180 = _turnBy180Control.IsToggled;
            LightCommandHelper.SendTurnBy180LightCommand(Light.Uuid, turnBy180);

            CachedLight.TurnBy180 = turnBy180;
        }

        /// <summary>
        /// The Changed handler is attached only while the popup is open and is removed after Show
        /// completes, so handlers do not pile up across repeated opens.
        /// </summary>
        private async void PwmButtonClickedHandler(object sender, EventArgs e)
        {
            var data = CreatePwmData();
            var popup = new AntiFlickerPopup(data);
            popup.Changed += AntiFlickerPopupChangedHandler;
            await popup.Show(App.CurrentPage);
            popup.Changed -= AntiFlickerPopupChangedHandler;
        }

        /// <summary>
        /// Each change reported by the popup is sent at once and cached; a null HighSpeed is stored
        /// as false.
        /// </summary>
        private void AntiFlickerPopupChangedHandler(PwmData data)
        {
            AntiFlickerHelper.Send(Light.Uuid, data);

            CachedLight.PwmHighSpeed = data.HighSpeed.GetValueOrDefault();
            CachedLight.PwmFps = data.Fps;
            CachedLight.PwmFreq = data.Freq;

            UpdatePwmControls();
        }

        /// <summary>
        /// Pick (and send to device) a new name for the light.
        /// </summary>
        private async void ChangeLightNameHandler()
        {
            // The popup performs the rename; the page redraws only on OK, so the new name appears.
            var popup = new LightChangeNamePopup(Light);
            var result = await popup.Show(App.CurrentPage);

            if (result == PopupResult.OK)
            {
                UpdateControls();
            }
        }

        private void IdentifyButtonClickedHandler()
        {
            // The new state is the opposite of the helper's current state for this light, not of
            // the button; the button is then brought into line with it.
            var newIdentify = !LightIdentifyHelper.IsIdentifyActive(Light);

            LightIdentifyHelper.SetIdentifyForLight(Light, newIdentify);

            _identifyButton.IsSelected = newIdentify;
        }

        private void NextButtonClickedHandler()
        {
            MoveToNextLight(delta: 1);
        }

        private void PrevButtonClickedHandler()
        {
            MoveToNextLight(delta: -1);
        }

        /// <summary>
        /// Steps through the filtered, sorted list with wrap-around. With 5 lights, index 0 and
        /// delta -1 give (0 - 1 + 5) % 5 = 4, the last light, and index 4 and delta 1 give (4 + 1 +
        /// 5) % 5 = 0. If the current light is not in the list, IndexOf gives -1, so next goes to
        /// index 0 and previous to index 3 of 5. An empty list leaves the page unchanged.
        /// </summary>
        private void MoveToNextLight(int delta)
        {
            var lights = DataService.Instance.GetFilteredAndSortedLights().ToList();
            var count = lights.Count;
            if (count == 0)
                return;

            var currentIndex = lights.IndexOf(Light);
            var nextIndex = (currentIndex + delta + count) % count;
            var nextLight = lights.ElementAt(nextIndex);

            // Must run before UpdateLight, while Light still refers to the light being left, so
            // the identify state can move from it to the next light.
            MoveIdentify(nextLight);

            UpdateLight(nextLight);
            UpdateControls();
        }

        /// <summary>
        /// Only an active identify is moved; otherwise identify is not started on the next light.
        /// </summary>
        private void MoveIdentify(ILight nextLight)
        {
            if (!LightIdentifyHelper.IsIdentifyActive(Light))
                return;

            LightIdentifyHelper.MoveIdentify(Light, nextLight);
        }

        /// <summary>
        /// The new state is the opposite of the cached state. Arming asks for confirmation through
        /// TheftAlarmPopup and stops unless the result is OK; disarming is sent without a prompt.
        /// </summary>
        private async void TheftAlarmButtonClickedHandler()
        {
            var newArmed = !CachedLight.IsArmed.Value;

            if (newArmed)
            {
                var popup = new TheftAlarmPopup();
                var result = await popup.Show(App.CurrentPage);
                if (result != PopupResult.OK)
                    return;
            }

            LightCommandHelper.SendTheftAlarmCommand(Light.Uuid, newArmed);

            CachedLight.IsArmed = newArmed;
            _theftAlarmButton.IsSelected = newArmed;
        }

        /// <summary>
        /// Toggles from the cached state, sends the new value to the light as 1 or 0, and records
        /// it in DataService, the cache and the button.
        /// </summary>
        private void StandbyButtonClickedHandler()
        {
            var newStandby = !CachedLight.IsStandby.Value;

            LightCommandHelper.SendByLaterCommand(Light.Uuid, newStandby ? 1 : 0);
            DataService.Instance.UpdateLightStandby(Light.Uuid, newStandby);

            CachedLight.IsStandby = newStandby;
            _standbyButton.IsSelected = newStandby;
        }

        /// <summary>
        /// Only switches the light on; the button hides itself at once, and UpdateControls later
        /// sets its visibility again from Light.IsPoweredOn, not from the cache.
        /// </summary>
        private void PowerButtonClickedHandler()
        {
            LightCommandHelper.SendPowerModeCommand(Light.Uuid);

            CachedLight.IsPoweredOn = true;
            _powerButton.IsVisible = false;
        }

        /// <summary>
        /// Caches the runtime value and sends it whenever the combo box reports a change.
        /// </summary>
        private void RuntimeComboBoxValueChangedHandler()
        {
            CachedLight.Runtime = _runtimeComboBox.Value;
            LightCommandHelper.SendRuntimeCommand(_runtimeComboBox.Value, Light.Uuid);
        }

        /// <summary>
        /// The interval is reset before the timer is created, because the new timer starts with
        /// _currentInterval as its period and ChangeTimerInterval compares against this field.
        /// </summary>
        protected override void OnAppearing()
        {
            _currentInterval = GENERAL_INTERVAL;
            StartRefreshTimer();

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Stopping the timer ends both the periodic redraw and the info requests while the
            // page is not shown.
            StopRefreshTimer();

            base.OnDisappearing();
        }
        /// <summary>
        /// Starts a timer that, after one second and then every _currentInterval milliseconds,
        /// updates the controls and requests the light info (see RequestLightInfo).
        /// </summary>
        private void StartRefreshTimer()
        {
            // Returns early while no light is set. The redraw is posted to the main thread because
            // it touches views, while RequestLightInfo runs directly inside the callback.
            _refreshLightTimer = new SelmerelTimer(obj =>
            {
                if (Light == null)
                    return;

                Device.BeginInvokeOnMainThread(UpdateControls);
                RequestLightInfo();
            }, 1000, _currentInterval);
        }

        private void StopRefreshTimer()
        {
            // The null-conditional lets this run even when no timer was started.
            _refreshLightTimer?.Dispose();
            _refreshLightTimer = null;
        }

        /// <summary>
        /// Skips the whole poll, including the interval change, while the service reports
        /// HighPriority. Otherwise it builds one command per requested value, each addressed to
        /// this light's target and carrying parameter 603 as two uppercase hex digits, so 14
        /// becomes "0E". Three requests are always built, and two more are added while the service
        /// info panel is visible.
        /// </summary>
        private void RequestLightInfo()
        {
            if (App.Current.Service.HighPriority)
                return;

            var target = TargetFactory.Create(Light.Uuid);

            List<BoxCommand> commands = new List<BoxCommand>();

            var cmd1 = new BoxCommand();

            cmd1.AddTarget(target);
            cmd1.AddParam(603, string.Format("{0:X2}", 1));
            commands.Add(cmd1);

            var cmd2 = new BoxCommand();
            cmd2.AddTarget(target);
            cmd2.AddParam(603, string.Format("{0:X2}", 2));
            commands.Add(cmd2);

            var cmd3 = new BoxCommand();
            cmd3.AddTarget(target);
            cmd3.AddParam(603, string.Format("{0:X2}", 14));
            commands.Add(cmd3);

            var clv = _serviceInfo.IsVisible;
            if (clv)
            {
                var cmd4 = new BoxCommand();
                cmd4.AddTarget(target);
                cmd4.AddParam(603, string.Format("{0:X2}", 3));
                commands.Add(cmd4);

                var cmd5 = new BoxCommand();
                cmd5.AddTarget(target);
                cmd5.AddParam(603, string.Format("{0:X2}", 4));
                commands.Add(cmd5);
            }

            // If service info is visible, request more frequently, otherwise less
            var interval = clv ? SERVICE_INFO_INTERVAL : GENERAL_INTERVAL;
            // Opening the panel switches the next poll from 2000 ms to 1000 ms; hiding it switches
            // back.
            ChangeTimerInterval(interval);

            // All requests go out together as one batch.
            App.Current.Service.SendCommandsBatch(commands);
        }

        /// <summary>
        /// Returns when the period is unchanged, so the timer is not rescheduled on every tick;
        /// otherwise it reschedules the timer with due time 0 and the new period and stores that
        /// period.
        /// </summary>
        private void ChangeTimerInterval(int interval)
        {
            if (_currentInterval == interval)
                return;

            _refreshLightTimer.Change(0, interval);
            _currentInterval = interval;
        }

        /// <summary>
        /// The try block returns after building every section, but the finally block still runs on
        /// that path and after an exception. So the label always gets the text built so far, and
        /// the log button's visibility is always updated.
        /// </summary>
        private void BuildServiceInfoText()
        {
            var sb = new StringBuilder();
            try
            {
                var product = ProductRepository.GetProduct(Light.ProdId, Light.HwRev);
                // A product missing from the repository is shown as "unknown".
                var productName = product != null ? product.Name : "unknown";
                var fwVersion = FirmwareVersion.CreateFromVersionNumber(Light.FirmwareVersionBuildNumber).VersionStringUser;
                var snIdString = string.Format("{0}-{1}({2})", Light.ProdId, Light.SerialNumber, productName);

                int inputSelect = DmxInputSelect.FromInputSelectRaw(Light.InputSelectRaw).InputSelect;

                // General Info
                sb.AppendLine("General Info");
                sb.AppendLine(" Firmware Version   V" + fwVersion);
                sb.AppendLine(" Serial Number      " + snIdString);
                // A mainboard reading of exactly 150 is left out of the report.
                if (Light.MainboardTemperature != 150d)
                {
                    sb.AppendLine($" Mainboard Temp     {Light.MainboardTemperature:0.00} °C");
                }
                sb.AppendLine($" LED Temp           {Light.LedTemperature:0.00} °C");

                // Battery
                sb.AppendLine();
                sb.AppendLine("Battery");
                if (!string.IsNullOrEmpty(Light.BatteryName))
                {
                    sb.AppendLine(" Battery Name       " + Light.BatteryName);
                }
                if (Light.CellCount > 0)
                {
                    sb.AppendLine($" Cell count         {Light.CellCount}");
                }
                // Capacity and charge values are truncated to int and multiplied by 32; a raw 100
                // is shown as 3200 mWh.
                sb.AppendLine($" Design Capacity    {(int)Light.CapacityDesign * 32} mWh");
                sb.AppendLine($" Real Capacity      {(int)Light.CapacityMeasured * 32} mWh");
                sb.AppendLine($" Current charge     {(int)Light.Fuel * 32} mWh ({Light.BatteryLevel} %)");
                sb.AppendLine($" Cycles             {Light.BatteryWear}");
                // The raw value is divided by 128; a raw 3200 is shown as 25.0 °C.
                sb.AppendLine($" Temperature        {Light.BatteryTemperature / 128.0:0.0} °C");
                sb.AppendLine(" Terminal Voltage   " + ((int)Light.BatteryVolt).ToString() + " mV");
                // A current of exactly zero is left out.
                if (Light.BatteryCurrent != 0.0)
                {
                    sb.AppendLine($" Terminal Current    {(int)Light.BatteryCurrent} mA");
                }
                // Cell lines appear only when a positive cell count is reported.
                if (Light.CellCount > 0)
                {
                    // Minimum starts at 5000 and maximum at 0, and the loop narrows them. Cells of
                    // 3100, 3120 and 3090 mV give minimum 3090, maximum 3120 and delta 30 mV.
                    var cellMinimum = 5000;
                    var cellMaximum = 0;
                    // Both loops run over the smaller of CellCount and the array length, so the
                    // array is never indexed past its end.
                    var cells = Math.Min(Light.CellCount, Light.CellVoltage.Length);
                    for (var index = 0; index < cells; ++index)
                    {
                        if (Light.CellVoltage[index] > cellMaximum)
                            cellMaximum = Light.CellVoltage[index];
                        if (Light.CellVoltage[index] < cellMinimum)
                            cellMinimum = Light.CellVoltage[index];
                    }
                    sb.AppendLine($"   Cell delta       {cellMaximum - cellMinimum}  mV");
                    sb.AppendLine($"   Cell minimum     {cellMinimum} mV");
                    sb.AppendLine($"   Cell maximum     {cellMaximum} mV");
                    for (var index = 0; index < cells; ++index)
                    {
                        var cellVoltage = Light.CellVoltage[index];
                        // Cell numbers are one-based and zero-padded, so index 0 is shown as "01".
                        var cellName = (index+1).ToString("D2");
                        sb.AppendLine($"   Cell {cellName}          {cellVoltage} mV");
                    }
                }

                // Charger
                sb.AppendLine();
                sb.AppendLine("Charger");
                sb.AppendLine(" AC connected       " + (Light.IsOnAC ? "YES" : "NO"));
                sb.AppendLine($" PSU voltage        {(int)Light.DcinVolt} mV");
                sb.AppendLine(" State              " + Light.FormatChargerStateToString());
                sb.AppendLine(" Last Error         " + Light.FormatChargerLastErrorToString());
                sb.AppendLine($" Blocked for        {Light.ChargerBlockedFor} s");

                // Radio
                sb.AppendLine();
                sb.AppendLine("Radio");
                sb.AppendLine($" Signal strength    {Light.Rssi} dBm");
                sb.AppendLine($" Crystal deviation  {Light.RfDeviation:0.00} ppm");
                sb.AppendLine($" Input Select       {inputSelect}");
                sb.AppendLine(" CRMX installed     " + (Light.IsCrmxInstalled ? "YES" : "NO"));
                // The CRMX signal line appears only when CRMX is installed.
                if (Light.IsCrmxInstalled)
                {
                    sb.AppendLine($" CRMX Signal        {Light.CrmxSignalLevel}");
                }

                sb.AppendLine();
                sb.AppendLine();

                return;
            }
            catch (Exception exception)
            {
                // The exception goes to Tiamat.ShitHappens, and the finally block still shows the
                // partial text.
                Tiamat.ShitHappens(exception);
            }
            finally
            {
                // The log download button is shown only when both the light and the service pass
                // the 5.11.0 firmware check.
                var fwVersionCheckLog = Light.CheckFirmwareVersion(5, 11, 0);
                var fwVersionCheckService = App.Current.Service.FirmwareVersion.Check(5, 11, 0);
                var shouldEnableLogButton = fwVersionCheckLog && fwVersionCheckService;
                _serviceInfoDownloadLogButton.IsVisible = shouldEnableLogButton;

                _serviceInfoLabel.Text = sb.ToString();
            }
        }

        /// <summary>
        /// Builds PwmData from the cached PWM values; the first argument is true only when ProdId
        /// is 37.
        /// </summary>
        private PwmData CreatePwmData()
        {
            var highSpeed = CachedLight.PwmHighSpeed.Value;
            var fps = CachedLight.PwmFps.Value;
            var freq = CachedLight.PwmFreq.Value;

            var isTitan = Light.ProdId == 37;

            return new PwmData(isTitan, highSpeed, fps, freq);
        }

        private void UpdateLight(ILight light)
        {
            // Only swaps the reference; callers redraw afterwards with UpdateControls.
            Light = light;
        }

        /// <summary>
        /// Redraws every control from Light and its cache entry. It runs from the constructor,
        /// after user actions, after a light switch and on each timer tick on the main thread. It
        /// ends by refreshing the sets list, the DMX controls and the PWM button.
        /// </summary>
        private void UpdateControls()
        {
            // ProdId 46 hides the mains failure row and is passed on to the battery view.
            var IsZenlevex7 = Light.ProdId == 46;

            // update left side of header
            _image.Update(Light);

            // The controller's IsTitan flag is set for ProdId 38.
            _dmxController.IsTitan = Light.ProdId == 38;

            _acFailureRow.IsVisible = !IsZenlevex7;
            _turnBy180Control.IsToggled = CachedLight.TurnBy180.Value;
            _turnBy180Row.IsVisible = Light.CheckFirmwareVersion(5, 10, 16);
            _pwmRow.IsVisible = Light.HasPwm;
            _unbondBluetoothButton.IsVisible = CachedLight.BluetoothBonded.Value;

            // update right side of header
            _nameLabel.Text = Light.Name;
            _subtitleLabel.FormattedText = LightHelper.GetFormattedConnectionStatus(Light);

            var isOnAc = Light.IsOnAC;
            var batteryLevel = Light.BatteryLevel;
            var isCharging = Light.IsCharging;
            _batteryLevelView.Update(isOnAc, isCharging, batteryLevel, IsZenlevex7);
            _temperatureIcon.TemperatureHeightFactor = TemperatureIndicator.GetTemperatureHeightFactor(Light.LedTemperature, Light.ProdId);
            _temperatureIcon.Color = TemperatureIndicator.GetTemperatureColor(Light.LedTemperature, Light.ProdId);
            _temperatureIcon.IsVisible = TemperatureIndicator.IsHot(Light.LedTemperature, Light.ProdId);

            // The alarm icon and selection are updated only while the button is visible.
            _theftAlarmButton.IsVisible = Light.HasTheftAlarm;
            if (_theftAlarmButton.IsVisible)
            {
                _theftAlarmButton.ImageName = CachedLight.IsArmed.Value ? "icon_alarm_armed.png" : "icon_alarm_disarmed.png";

                _theftAlarmButton.IsSelected = CachedLight.IsArmed.Value;
            }

            _standbyButton.IsSelected = CachedLight.IsStandby.Value;

            // A light that is off shows only the power button; a light that is on shows standby
            // and the firmware label instead.
            if (!Light.IsPoweredOn)
            {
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

            _identifyButton.IsSelected = LightIdentifyHelper.IsIdentifyActive(Light);

            // Combines the user-facing firmware version with the battery cycle count.
            _firmwareLabel.Text = $"V{FirmwareVersion.CreateFromVersionNumber(Light.FirmwareVersionBuildNumber).VersionStringUser}, {Localization.Current.lights_battery_cycles} {Light.BatteryWear}";
            _dbmLabel.Text = Light.FormatDbmString();

            // update mater pin warning
            _masterPinWarningBanner.IsVisible = Light.IsOwnerPinDefault;

            // update CRMX settings
            _crmxUnpairButton.IsEnabled = Light.IsCrmxPaired;
            _crmxUnpairButton.IsVisible = Light.IsCrmxInstalled;
            // The text follows IsEnabled, so it reflects whether the light is paired.
            _crmxUnpairButton.Text = _crmxUnpairButton.IsEnabled ? Localization.Current.reset_lights_crmx_unpair : Localization.Current.lights_crmx_not_paired;

            UpdateSetsControls();
            UpdateDmxControls();
            UpdatePwmControls();

            if (_serviceInfoLabel.IsVisible)
                BuildServiceInfoText();
        }

        /// <summary>
        /// Once a real width is known, copies the header's first column width into the runtime
        /// column and the temperature icon width, so they match the image column.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width > 0)
            {
                var imageWidth = _header.ColumnDefinitions[0].Width.Value;

                _runtimeTemperatureGrid.ColumnDefinitions[0].Width = imageWidth;

                _temperatureIcon.WidthRequest = imageWidth;
            }
        }

        private void UpdatePwmControls()
        {
            var pwmData = CreatePwmData();
            // Redraws the PWM button from the cached values.
            _pwmButton.Update(pwmData, setActive: true, setDefault: true, shouldUpdateFreq: true);
        }

        /// <summary>
        /// Pixel counts default to 1 and the input selection to -2 for an unknown product. A known
        /// product instead hides the warning banner, supplies its pixel counts and input source
        /// icons, and reads the input selection from the cache.
        /// </summary>
        private void UpdateDmxControls()
        {
            int qPixels = 1, hPixels = 1, aPixels = 1, inputSelect = -2;

            var product = ProductRepository.GetProduct(Light.ProdId, Light.HwRev);
            if (product != null)
            {
                _productWarningBanner.IsVisible = false;
                qPixels = product.PixelCountQuarter;
                hPixels = product.PixelCountHalf;
                aPixels = product.PixelCountAll;

                _dmxController.UpdateInputSourceIcons(product.HasXLR, Light.IsCrmxInstalled);
                _dmxInputSelectImageComboBox.IsVisible = true;
                inputSelect = DmxInputSelect.FromInputSelectRaw(CachedLight.DmxInputSelect.Value).InputSelect;

                // A decoded input selection of 8 is handed to the controller as 10.
                if (inputSelect == 8)
                    inputSelect = 10;
            }
            else
            {
                _productWarningBanner.IsVisible = true;
                // The banner names the unknown product id and hardware revision.
                _productWarningBanner.Text = $"Unknown lamp: prodid={Light.ProdId}, hwrev={Light.HwRev}";
                _dmxInputSelectImageComboBox.IsVisible = false;
            }
            _dmxController.SetPixelsCount(qPixels, hPixels, aPixels);

            // The light's own Profile strobe takes priority. Otherwise the cached strobe is used
            // if the product has more than one pixel in total, else Pixel. With an unknown product
            // aPixels stays 1, so a light not reporting Profile shows Pixel.
            var strobe = (Light.DmxStrobe == DmxStrobe.Profile) ? DmxStrobe.Profile : (aPixels > 1) ? CachedLight.DmxStrobe.Value : DmxStrobe.Pixel;

            _dmxController.UpdateDmxData(
                CachedLight.DmxAddress.Value, CachedLight.DmxPixels.Value, strobe, CachedLight.DmxTable.Value, inputSelect,
                CachedLight.DmxFail.Value,
                CachedLight.DmxDimmer.Value,
                CachedLight.DmxAcFailure.Value);
        }

        /// <summary>
        /// Brings the set rows into line with the light's set addresses. Zero and negative
        /// addresses are dropped. For each remaining address that DataService resolves to a target,
        /// an existing view is updated or a new one appended, and views whose address went unused
        /// are removed afterwards. SetAddr {3, 0, 5} with only 3 resolvable keeps or adds the view
        /// for 3 and removes any view for 5.
        /// </summary>
        private void UpdateSetsControls()
        {
            var addresses = Light.SetAddr.Where(x => x > 0).ToArray();

            var usedSetAddresses = new List<int>();

            foreach (var address in addresses)
            {
                var target = DataService.Instance.FindTarget(x => x.SetAddress == address);
                // With a duplicate address, the second occurrence finds the view added for the
                // first and only updates it.
                var matchingSetView = _setViews.FirstOrDefault(x => x.Target.SetAddress == address);

                if (target != null)
                {
                    if (matchingSetView == null)
                    {
                        // add new row
                        var setView = new LightDetailsSetView(target, Light);
                        _setViews.Add(setView);
                        _setsStack.Children.Add(setView);
                    }
                    else
                    {
                        matchingSetView.Update(Light);
                    }

                    usedSetAddresses.Add(address);
                }
            }

            // Views to remove are collected first and removed after the loop, because _setViews
            // cannot be changed while it is being enumerated.
            var setViewsToRemove = new List<LightDetailsSetView>();
            foreach (var setView in _setViews)
            {
                if (usedSetAddresses.Contains(setView.Target.SetAddress))
                    continue;

                setViewsToRemove.Add(setView);
            }

            foreach (var setViewToRemove in setViewsToRemove)
            {
                _setViews.Remove(setViewToRemove);
                _setsStack.Children.Remove(setViewToRemove);
            }

            // With no rows, the whole section, header included, is hidden.
            _setsStack.IsVisible = _setViews.Count > 0;
        }
    }
}
