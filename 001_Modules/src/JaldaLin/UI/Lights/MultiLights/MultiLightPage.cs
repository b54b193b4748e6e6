/*
 * Builds the multi-light settings page and wires its controls for a list of selected lights. The
 * constructor fills the aggregated data from the cache, builds the header, reset row and settings
 * grid, pushes the data into the controls, and only then attaches the DMX controller's change
 * events. That order is required because the DmxController those events need is created at the end
 * of CreateGridControls. Many rows appear only when every, or any, selected light supports the
 * feature, decided once at construction from product, firmware and ProdId checks. Commands and
 * cache writes address the whole selection through SelectedUuids and ForEachLight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Selmerel.UI.Forms;
using Selmerel.UI.Forms.Resources;
using Xamarin.Forms;

namespace JaldaLin
{
    public partial class MultiLightPage : BaseLightsDetailsPage
    {
        /// <summary>
        /// One aggregate per field across the selection; it is rebuilt by UpdateData and read by
        /// UpdateControlsImpl.
        /// </summary>
        private readonly MultiLightData _data;
        /// <summary>
        /// Per-light cache indexed by ILight. Handlers write new values into it so that the next
        /// UpdateData reflects them.
        /// </summary>
        private readonly LightsCacheStorage _cacheStorage;

        private SelmerelImageButton _theftAlarmButton;
        private SelmerelImageButton _identifyButton;
        private SelmerelImageButton _standbyButton;
        private SelmerelImageButton _powerButton;
        private Label _lightsCountLabel;
        private DmxInputSelectImageComboBox _dmxInputSelectComboBox;
        private RuntimeComboBox _runtimeComboBox;
        private TextButton _lockUIButton;
        private SelmerelLabel _lockUILabel;
        private TextButton _resetLightsButton;
        private TextButton _crmxUnpairButton;
        private TextButton _unbondBluetoothButton;
        private ElementGrid _elementGrid;
        private DmxAddressEntry _dmxAddressControl;        
        private DmxPixelsControl _dmxPixelsControl;        
        private DmxStrobeControl _strobeControl;
        private Label _acFailureLabel;
        private DmxAcFailureComboBox _acFailureControl;        
        private Label _turnBy180Label;
        private SwitchButton _turnBy180Control;
        private Label _pwmLabel;
        private LightPwmButton _pwmButton;        
        private Label _fresnelBatteryPriorityLabel;
        private BatteryModeComboBox _fresnelBatteryPriorityComboBox;
        private Label _fresnelFanModeLabel;
        private FanModeComboBox _fresnelFanModeComboBox;
        private DmxFanControl _dmxFan;
        private StackLayout _content;

        /// <summary>
        /// Shared label style for grid rows: word-wrapped and vertically centered in its row.
        /// </summary>
        private Label CreateLabel(string title)
            => new SelmerelLabel
            {
                Text = title,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Start
            };

        /// <summary>
        /// The three Create methods add their sections to _content in display order, and
        /// CreateGridControls must run because it creates _dmxController.
        /// </summary>
        private void CreateContent()
        {
            Title = Localization.Current.target_all_lights;
            _content = new StackLayout
            {
                BackgroundColor = Color.Black
            };
            CreateHeader();
            CreateResetControls();
            CreateGridControls();

            SetScrollContent(_content);
        }

        private void CreateHeader()
        {
            // Seven columns by two rows. The image spans columns 0–1 of both rows; row 0 holds the
            // count label and identify button; row 1 holds input select, theft alarm, runtime and
            // power/standby.
            var grid = new LightHeader(rows: 2, columns: 7);

            var lightsImage = new Image
            {
                Source = ResourceHelper.GetImageSource("icon_several_lamps.png"),
                Margin = SelmerelSizes.Spacing,
            };
            grid.Children.Add(lightsImage, 0, 0);
            Grid.SetColumnSpan(lightsImage, 2);
            Grid.SetRowSpan(lightsImage, 2);

            _lightsCountLabel = new SelmerelLabel
            {
                Text = $"{SelectedLights?.Count} {Localization.Current.lights_selected}",
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                Margin = new Thickness(SelmerelSizes.Spacing, 0, 0, 0)
            };
            grid.Children.Add(_lightsCountLabel, 2, 0);
            Grid.SetColumnSpan(_lightsCountLabel, 4);

            _identifyButton = new SelmerelImageButton("icon_identify.png");
            _identifyButton.Clicked += IdentifyButtonClickedHandler;
            grid.Children.Add(_identifyButton, 6, 0);

            _dmxInputSelectComboBox = new DmxInputSelectImageComboBox
            {
                Margin = new Thickness(SelmerelSizes.Spacing/2, 0, 0, 0),
            };
            grid.Children.Add(_dmxInputSelectComboBox, 2, 1);

            {
                var boxView = new BoxView
                {
                    BackgroundColor = SelmerelColors.DefaultBackgroundColor,
                    WidthRequest = SelmerelSizes.Spacing / 2,
                    HorizontalOptions = LayoutOptions.Start,
                };
                grid.Children.Add(boxView, 2, 0);
                Grid.SetRowSpan(boxView, 3);
            }


            _theftAlarmButton = new SelmerelImageButton("icon_alarm_disarmed.png");
            _theftAlarmButton.Clicked += TheftAlarmButtonClickedHandler;
            // Visible only when every selected light has a theft alarm; UpdateControlsImpl
            // refreshes its state only while it is visible.
            _theftAlarmButton.IsVisible = SelectedLights.All(l=>l.HasTheftAlarm);
            grid.Children.Add(_theftAlarmButton, 3, 1);

            _runtimeComboBox = new RuntimeComboBox();
            _runtimeComboBox.ValueChanged += RuntimeComboBoxValueChangedHandler;
            grid.Children.Add(_runtimeComboBox, 5, 1);

            // The power and standby buttons occupy the same cell (6,1), and UpdateControlsImpl
            // makes exactly one of them visible.
            _powerButton = new SelmerelImageButton("icon_poweron.png");
            _powerButton.Clicked += PowerButtonClickedHandler;
            grid.Children.Add(_powerButton, 6, 1);

            _standbyButton = new SelmerelImageButton("icon_power_standby.png");
            _standbyButton.Clicked += StandbyButtonClickedHandler;
            grid.Children.Add(_standbyButton, 6, 1);
            

            _content.Children.Add(grid);
        }

        private void CreateResetControls()
        {
            // Two star-width columns: reset and CRMX unpair sit side by side on row 0, and the
            // optional unbond button spans both on row 1.
            var resetGrid = new Grid
            {
                ColumnSpacing = SelmerelSizes.Spacing,
                RowSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{Height = GridLength.Auto},
                    new RowDefinition{Height = GridLength.Auto},
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition{Width = GridLength.Star},
                    new ColumnDefinition{Width = GridLength.Star},
                },
            };
            _resetLightsButton = new TextButton
            {
                Text = Localization.Current.reset_lights_button,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            _resetLightsButton.Clicked += ResetLightsButtonClickedHandler;

            _crmxUnpairButton = new TextButton
            {
                Text = Localization.Current.reset_lights_crmx_unpair
            };
            _crmxUnpairButton.Clicked += CrmxUnpairButtonHandler;

            resetGrid.Children.Add(_resetLightsButton);
            Grid.SetColumn(_resetLightsButton, 0);
            Grid.SetRow(_resetLightsButton, 0);

            resetGrid.Children.Add(_crmxUnpairButton);
            Grid.SetColumn(_crmxUnpairButton, 1);
            Grid.SetRow(_crmxUnpairButton, 0);

            // Visibility follows bonding state, but the button is added to the grid and wired to
            // its handler only when at least one light is an ESP32 product. UpdateControlsImpl
            // still sets its visibility either way.
            _unbondBluetoothButton = new TextButton
            {
                Text = "Unbond Bluetooth",
                IsVisible = SelectedLights.Any(x => x.BluetoothBonded),
                Margin = new Thickness(0, SelmerelSizes.Spacing, 0, 0)
            };
            if (AnyEsp32)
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
            _elementGrid = new ElementGrid(16, 2, 5)
            {
                BackgroundColor = SelmerelColors.DarkGrayColor,
                Padding = new Thickness(SelmerelSizes.Spacing, 0, SelmerelSizes.Spacing, SelmerelSizes.Spacing),
            };

            // Advanced only when a row is added, so skipped optional rows leave no gaps.
            var row = 0;

            // The lock row requires the bridge firmware check, at least one selected light passing
            // it, and every light having a theft alarm or passing IsNyxWithPowerStation.
            // _lockUILabel and _lockUIButton stay null otherwise.
            if (BridgeData.Current.CheckFirmwareVersion_5_14_0())
            {
                if (SelectedLights.Any(l=>l.CheckFirmwareVersion_5_14_0()))
                {
                    if (SelectedLights.All(l => l.HasTheftAlarm || l.IsNyxWithPowerStation()))
                    {
                        _lockUILabel = new SelmerelLabel
                        {
                            Text = "Lock/Unlock",
                            VerticalOptions = LayoutOptions.Center,
                            LineBreakMode = LineBreakMode.TailTruncation,
                            VerticalTextAlignment = TextAlignment.Center,
                            HeightRequest = SelmerelSizes.StandardHeight
                        };

                        _lockUIButton = new TextButton
                        {
                            Text = Localization.Current.todo_lock_control_panel,
                        };
                        _lockUIButton.Clicked += LockUiButtonClickedHandler;

                        _elementGrid.AddElementControls(row++, 0, _lockUILabel, _lockUIButton);
                    }
                }
            }

            
            var dmxHeader = new SelmerelLabel { Text = Localization.Current.lights_dmx_settings_header, VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.TailTruncation, VerticalTextAlignment = TextAlignment.Center, HeightRequest = 35 };
            _elementGrid.AddElementControls(row++, 0, dmxHeader);

            var axLabel = CreateLabel(Localization.Current.lights_dmx_address);
            _dmxAddressControl = new DmxAddressEntry(512)
            {
                SelectAllOnFocus = true,
                BackgroundColor = SelmerelColors.GrayColor,
                TextColor = Color.White,
                Keyboard = Keyboard.Numeric,
                VerticalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = 100,
            };
            var autoAddressButton = new TextButton
            {
                Text = Localization.Current.lights_autoaddress
            };
            autoAddressButton.Clicked += DmxAutoAddressButtonClickedHandler;

            // Three equal columns: the address entry takes the first, and the auto-address button
            // spans the other two.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition{Width = new (1, GridUnitType.Star)},
                    new ColumnDefinition{Width = new (1, GridUnitType.Star)},
                    new ColumnDefinition{Width = new (1, GridUnitType.Star)},
                },
                Children =
                {
                    {_dmxAddressControl, 0, 0},
                    {autoAddressButton, 1, 0}
                }
            };
            Grid.SetColumnSpan(autoAddressButton, 2);
            _elementGrid.AddElementControls(row++, axLabel, grid);
            

            // The link receives a lambda returning SelectedLights, so it reads the selection when
            // invoked.
            var upgradeLink = CrmxNavigation.CreateButton_LinkWithKeyCommand141_1510(() => SelectedLights);
            _elementGrid.AddElementControls(row++, CreateLabel(""), upgradeLink);
            // SamePixels reads _data, which UpdateData filled before CreateContent ran. The pixel,
            // strobe, table and search controls start active only when all lights share pixel
            // counts; this method sets that only once.
            var enabled = SamePixels();
            var pixelsLabel = CreateLabel(Localization.Current.dmx_settings_pixels_title);
            _dmxPixelsControl = new DmxPixelsControl{IsActive = enabled};
            var pixelsRow = _elementGrid.AddElementControls(row++, pixelsLabel, _dmxPixelsControl);

            var strobeLabel = CreateLabel(Localization.Current.lights_dmx_strobe);
            _strobeControl = new DmxStrobeControl{IsActive = enabled };
            _elementGrid.AddElementControls(row++, strobeLabel, _strobeControl);

            var fanLabel = CreateLabel(Localization.Current.fan_by_dmx);
            _dmxFan = new DmxFanControl();
            _dmxFan.FanChanged += FresnelDmxFanValueChangedHandler;

            // Stays null unless some light passes the 5.14.0 firmware check and is a Fresnel; the
            // DmxController then receives a null fan row.
            ElementGridRow fresnelDmxFanRow = null;
            if (BridgeData.Current.CheckFirmwareVersion_5_14_0())
            {
                if (SelectedLights.Any(l => l.CheckFirmwareVersion_5_14_0() && l.IsFresnel()))
                {
                    fresnelDmxFanRow = _elementGrid.AddElementControls(row++, fanLabel, _dmxFan);
                }
            }

            var tableLabel = CreateLabel(Localization.Current.lights_dmx_table);
            var tableComboBox = new DmxTableComboBox{IsEnabled = enabled};
            // Delegates to _dmxController, which is assigned at the end of this method. The lambda
            // reads the field at click time, so it is set by then.
            var searchButton = new DmxSearchButton(() =>
            {
                _dmxController.SearchProfile();
            })
            {IsEnabled = enabled};
            _elementGrid.AddElementControls(row++, CreateLabel(""), searchButton);
            _elementGrid.AddElementControls(row++, tableLabel, tableComboBox);

            var failureLabel = CreateLabel(Localization.Current.lights_dmx_failure);
            var failureControl = new DmxFailureComboBox();
            _elementGrid.AddElementControls(row++, failureLabel, failureControl);

            var dimmerLabel = CreateLabel(Localization.Current.dmx_channel_dimmer_curve);
            var dimmerControl = new DmxDimmerCurveComboBox { };
            var dimmerRow = _elementGrid.AddElementControls(row++, dimmerLabel, dimmerControl);

            _acFailureLabel = CreateLabel(Localization.Current.lights_ac_fail);
            _acFailureControl = new DmxAcFailureComboBox { };
            // The AC failure label and control are hidden and their row skipped when AnyNyx is
            // true. The control is still passed to DmxController.
            _acFailureLabel.IsVisible = _acFailureControl.IsVisible = !AnyNyx;
            if (_acFailureControl.IsVisible)
            {
                _elementGrid.AddElementControls(row++, _acFailureLabel, _acFailureControl);
            }

            // Stays true only if every light has a product definition whose PixelCountAll is not
            // 1. Example: products with 4 and 1 pixels give false, and so does any unknown
            // product.
            var pixelCountGreater1 = true;
            foreach (var light in SelectedLights)
            {
                var product = ProductRepository.GetProduct(light.ProdId, light.HwRev);
                if (product == null)
                {
                    pixelCountGreater1 = false; break;
                }
                if (product.PixelCountAll == 1)
                {
                    pixelCountGreater1 = false; break;
                }
            }

            _turnBy180Label = CreateLabel(Localization.Current.todo_turn_by + " 180°");
            _turnBy180Control = new SwitchButton();
            // Also requires every light to pass CheckFirmwareVersion(5, 10, 16).
            _turnBy180Control.IsVisible = pixelCountGreater1 && SelectedLights.All(l => l.CheckFirmwareVersion(5, 10, 16));
            _turnBy180Control.Toggled += TurnBy180ControlToggledHandler;
            if (_turnBy180Control.IsVisible)
            {
                _elementGrid.AddElementControls(row++, _turnBy180Label, _turnBy180Control);
            }

            _pwmLabel = CreateLabel(Localization.Current.lights_pwm_freq);
            _pwmButton = new LightPwmButton();
            _pwmButton.Clicked += ShowAntiFlickerPopupHandler;
            // The PWM row appears only when every light has HasPwm.
            _pwmButton.IsVisible = _pwmLabel.IsVisible = SelectedLights.All(l => l.HasPwm);
            if (_pwmButton.IsVisible)
            {
                _elementGrid.AddElementControls(row++, _pwmLabel, _pwmButton);
            }

            // Every light, not just one, must pass the firmware check. _enableBlueModeLabel and
            // _enableBlueModeButton stay null otherwise, and UpdateControlsImpl uses the same
            // guard.
            if (BridgeData.Current.CheckFirmwareVersion_5_14_0())
            {
                if (SelectedLights.TrueForAll(l => l.CheckFirmwareVersion_5_14_0()))
                {
                    _enableBlueModeLabel = CreateLabel(LocalizationTodo.TODO("Enable blue mode by IR"));
                    _enableBlueModeButton = new SwitchButton
                    {
                        ColumnSpacing = SelmerelSizes.Spacing,
                    };
                    _enableBlueModeButton.Toggled += EnableBlueModeByIRToggledHandler;
                    _elementGrid.AddElementControls(row++, _enableBlueModeLabel, _enableBlueModeButton);
                }
            }

            // Battery priority appears only when every light IsLeoFresnel, and fan mode only when
            // every light IsFresnel. Both combo boxes are created and wired either way, and
            // UpdateControlsImpl checks IsVisible before writing to them.
            _fresnelBatteryPriorityLabel = CreateLabel("Battery Priority");
            _fresnelBatteryPriorityComboBox = new BatteryModeComboBox();
            _fresnelBatteryPriorityComboBox.ValueChanged += FresnelBatteryPriorityComboBoxValueChangedHandler;
            _fresnelBatteryPriorityComboBox.IsVisible = SelectedLights.All(l => l.IsLeoFresnel());
            if (_fresnelBatteryPriorityComboBox.IsVisible)
            {
                _elementGrid.AddElementControls(row++, _fresnelBatteryPriorityLabel, _fresnelBatteryPriorityComboBox);
            }

            _fresnelFanModeLabel = CreateLabel("Fan Mode");
            _fresnelFanModeComboBox = new FanModeComboBox();
            _fresnelFanModeComboBox.ValueChanged += FresnelFanModeComboBoxValueChangedHandler;
            _fresnelFanModeComboBox.IsVisible = SelectedLights.All(l => ILightExtensions.IsFresnel(l));
            if (_fresnelFanModeComboBox.IsVisible)
            {
                _elementGrid.AddElementControls(row++, _fresnelFanModeLabel, _fresnelFanModeComboBox);
            }

            _content.Children.Add(_elementGrid);

            // The controller receives the DMX controls created above, together with the dimmer,
            // pixel and fan rows; fanRow may be null.
            _dmxController = new DmxController
            (
                _strobeControl,
                _dmxAddressControl,
                tableComboBox,
                searchButton,
                _dmxInputSelectComboBox,
                failureControl,                
                _acFailureControl,
                dimmerRow: dimmerRow,
                dimmerControl: dimmerControl,
                pixelsRow: pixelsRow,
                pixelsControl: _dmxPixelsControl,
                fanRow: fresnelDmxFanRow,
                fanControl: _dmxFan
            );
            _dmxController.IsTitan = SelectedLights.Any(l => l.ProdId == 38); // Titan
            _dmxController.AX = true;
            // HasFan requires every selected light to be a Fresnel.
            _dmxController.HasFan = SelectedLights.All(l => l.IsFresnel());

        }

        /// <summary>
        /// Set once in the constructor; all controls, commands and cache writes on this page read
        /// this same list.
        /// </summary>
        private List<ILight> SelectedLights { get; }

        /// <summary>
        /// Applies the change to the cache entry of every selected light through the cache storage.
        /// </summary>
        private void ForEachLight(Action<LightCache> handler)
        {
            _cacheStorage.ForEach(SelectedLights, handler);
        }

        /// <summary>
        /// Builds a new UUID list, in selection order, on each access.
        /// </summary>
        private List<long> SelectedUuids => SelectedLights.Select(l=>l.Uuid).ToList();

        /// <summary>
        /// True when any selected light has ProdId 46; the AC failure row depends on it.
        /// </summary>
        private bool AnyNyx => SelectedLights.Any(x => x.ProdId == 46);

        /// <summary>
        /// True when at least one light's product key is classified as ESP32 by ProductId.IsEsp32.
        /// </summary>
        private bool AnyEsp32 => SelectedLights.Any(x => ProductId.IsEsp32(new ProductKey(x.ProdId, x.HwRev)));

        public MultiLightPage(List<ILight> lights)
        {
            _cacheStorage = new LightsCacheStorage();
            _data = new MultiLightData();

            // Order matters. UpdateData needs SelectedLights and _cacheStorage; CreateContent
            // needs the filled _data for SamePixels and creates _dmxController; UpdateControls
            // needs the controls; and InitDmxHandlers needs the controller.
            SelectedLights = lights;
            UpdateData();
            CreateContent();
            UpdateControls();

            // Handlers are attached only after the first UpdateControls, so nothing pushed into
            // the controller during that first fill can reach the command senders.
            InitDmxHandlers();
        }

        private void InitDmxHandlers()
        {
            // Each controller event writes to the cache of every selected light and sends one
            // command to all of them.
            _dmxController.AddressChanged += address =>
            {
                ForEachLight(l => l.DmxAddress = address);
                LightCommandSender.DmxAddress(SelectedUuids, address);
            };
            _dmxController.ProfileChanged += delegate (DmxPixels pixels, DmxStrobe strobe, DmxTable table, DmxFan fan)
            {
                // Fields still marked Updating are not written to the cache, but DmxProfile
                // receives all four values, Updating ones included.
                if (pixels != DmxPixels.Updating)
                {
                    ForEachLight(l => l.DmxPixels = pixels);
                }
                if (strobe != DmxStrobe.Updating)
                {
                    ForEachLight(l => l.DmxStrobe = strobe);
                }
                if (table != DmxTable.Updating)
                {
                    ForEachLight(l => l.DmxTable = table);
                }
                if (fan != DmxFan.Updating)
                {
                    ForEachLight(l => l.FanByDmx = fan);
                }

                LightCommandSender.DmxProfile(SelectedUuids, pixels, strobe, table, fan);
                // Only a real strobe value is persisted through DataService; it is the only
                // profile field this handler stores there.
                if (strobe != DmxStrobe.Updating)
                {
                    DataService.Instance.UpdateLightsDmxStrobe(SelectedUuids, strobe);
                }
            };
            _dmxController.FailureChanged += failure =>
            {
                ForEachLight(l => l.DmxFail = failure);
                LightCommandSender.DmxFailure(SelectedUuids, failure);

            };
            _dmxController.AcFailureChanged += acFailure =>
            {
                ForEachLight(l => l.DmxAcFailure = acFailure);
                LightCommandSender.DmxACFailure(SelectedUuids, acFailure);
            };
            _dmxController.DimmerChanged += dimmer =>
            {
                ForEachLight(l => l.DmxDimmer = dimmer);
                LightCommandSender.DmxDimmerCurve(SelectedUuids, dimmer);
            };
            _dmxController.InputSelectChanged += mode =>
            {
                ForEachLight(l => l.DmxInputSelect = mode);
                LightCommandSender.DmxInputSelect(SelectedUuids, mode);
            };
        }
    }
}
