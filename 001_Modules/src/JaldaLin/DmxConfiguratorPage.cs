using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selmerel.Core;
using Selmerel.Core.Devices;
using JaldaLin;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
#if !NANOFRAMEWORK_1_0
using Color = Xamarin.Forms.Color;
using DmxTable = JaldaLin.DmxTable;
using SizeRequest = Xamarin.Forms.SizeRequest;
#endif
#if !NANOFRAMEWORK_1_0 && !NANOFRAMEWORK_1_0_SENSOR_CONNECT
namespace JaldaLin
{
    public class DmxConfiguratorPage : SelmerelPage
    {
        private readonly ElementGrid _elementGrid;

        private PageLabel _modelsLabel;
        private DmxModelComboBox _models;
        private DmxAddressNumericEntryControl _addressControl;
        private DmxAddressNumericEntryControl _addressOffset;
        private FixtureNumberEntry _fixtureNumber;
        private SelmerelSwitch _fixtureNumberSwitch;
        private TextButton _crmxLinkKey;
        private DmxTableComboBox _table;
        private DmxSearchButton _search;
        private ElementGridRow _pixelsRow;
        private DmxPixelsControl _pixelsControl;
        private DmxStrobeControl _strobeControl;
        private DmxFanControl _fanControl;
        private Label _fanControlLabel;
        private ElementGridRow _fanRow;
        private DmxInputSelectComboBox _inputSelect;
        private DmxFailureComboBox _failure;
        private ElementGridRow _dimmerCurveRow;
        private DmxDimmerCurveComboBox _dimmerCurve;
        private DmxAcFailureComboBox _acFailure;
        private TextButton _sendButton;
        private Label _sendLabel;
        private SelmerelSwitch _sendSilentSwitch;
        private DmxController _controller;
        private Label _footprintLabel;
        private View _sendingToast;

        private int _elementIndex;

        public DmxConfiguratorPage()
        {
            Title = Localization.Current.sidebar_dmx_configurator;

            _elementGrid = new ElementGrid(200, 5, 11);

            var pageLayout = new StackLayout
            {
                Padding = 4,
                Children =
                {
                    _elementGrid,
                }
            };

            CreateControls();
            InitControls();

            SetScrollContent(pageLayout);
        }

        private ElementGridRow AddElementControls(Label label, params View[] controls)
        {
            return _elementGrid.AddElementControls(_elementIndex++, label, controls);
        }

        private void CreateControls()
        {
            _elementIndex = 0;

            _sendButton = new TextButton()
            {
                Text = "- - -",
            };
            _sendSilentSwitch = new SelmerelSwitch()
            {
                IsToggled = SelmerelPref.dmx_random_flashing,
            };
            _elementGrid.AddElementControls2(_elementIndex++, new Grid()
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(4, GridUnitType.Star),
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Auto,
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(3, GridUnitType.Star),
                    },
                }
            }.Children_Add(_sendButton, column: 0, row: 0)
             .Children_Add(_sendSilentSwitch, column: 1, row: 0) // Silent
             .Children_Add(new PageLabel(Localization.Current.todo_disable_random_flashing), column: 2, row: 0));

            _modelsLabel = new PageLabel(Localization.Current.dmx_settings_pixel_type);
            _models = new DmxModelComboBox();
            AddElementControls(_modelsLabel, _models);

            var addressLabel = new PageLabel(Localization.Current.dmx_settings_start_from_title);
            _addressControl = new DmxAddressNumericEntryControl();
            _addressControl.Incrementing += OnAddressIncrementing;
            _addressControl.Incremented += OnAddressIncremented;
            var addressRowIndex = AddElementControls(addressLabel, _addressControl).Index;

            if (BridgeData.Current.CheckFirmwareVersion_5_14_0())
            {
                var offsetLabel = new PageLabel(LocalizationTodo.TODO("Address offset"));
                _addressOffset = new DmxAddressNumericEntryControl()
                {
                    MinimumValue = 0,
                    Step = 1,
                };
                _addressOffset.ValueChanged += AddressOffsetValueChangedHandler;
                AddElementControls(offsetLabel, _addressOffset);
            }

            var fixtureNumberLabel = new PageLabel(Localization.Current.todo_fixture_number);
            _fixtureNumber = new FixtureNumberEntry(300);
            _fixtureNumber.ValueChanged += FixtureNumberValueChangedHandler;
            _fixtureNumberSwitch = new SelmerelSwitch
            {
                IsToggled = true
            };
            _fixtureNumberSwitch.Toggled += FixtureNumberSwitchToggledHandler;
            var fixtureNumberValue = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = GridLength.Star,
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Auto,
                    },
                },
            }.Children_Add(_fixtureNumber, column: 0, row: 0)
             .Children_Add(_fixtureNumberSwitch, column: 1, row: 0);
            AddElementControls(fixtureNumberLabel, fixtureNumberValue);

            var crmxLinkKeyLabel = new PageLabel(Localization.Current.todo_link_by_key);
            _crmxLinkKey = new TextButton()
            {
                Text = "- - -",
            };
            _crmxLinkKey.Clicked += CrmxLinkKeyClickedHandler;
            AddElementControls(crmxLinkKeyLabel, _crmxLinkKey);

            var tableLabel = new PageLabel(Localization.Current.dmx_settings_pixel_order_title);
            _table = new DmxTableComboBox();
            AddElementControls(tableLabel, _table);

            _search = new DmxSearchButton(() => _controller.SearchProfile());
            AddElementControls(new PageLabel(""), _search);

            var pixelsLabel = new PageLabel(Localization.Current.dmx_settings_pixels_title);
            _pixelsControl = new DmxPixelsControl();
            _pixelsRow = AddElementControls(pixelsLabel, _pixelsControl);

            var strobesLabel = new PageLabel(Localization.Current.dmx_settings_strobes_title);
            _strobeControl = new DmxStrobeControl();
            AddElementControls(strobesLabel, _strobeControl);

            _fanControlLabel = new PageLabel(Localization.Current.fan_by_dmx);
            _fanControl = new DmxFanControl();
            _fanRow = AddElementControls(_fanControlLabel, _fanControl);

            var inputSelectLabel = new PageLabel(Localization.Current.dmx_settings_input_source_title);
            _inputSelect = new DmxInputSelectComboBox();
            AddElementControls(inputSelectLabel, _inputSelect);

            var failureLabel = new PageLabel(Localization.Current.dmx_settings_on_failure_title);
            _failure = new DmxFailureComboBox();
            AddElementControls(failureLabel, _failure);

            var dimmerCurveLabel = new PageLabel(Localization.Current.dmx_channel_dimmer_curve);
            _dimmerCurve = new DmxDimmerCurveComboBox();
            _dimmerCurveRow = AddElementControls(dimmerCurveLabel, _dimmerCurve);

            var acFailLabel = new PageLabel(Localization.Current.dmx_settings_ac_failure_title);
            _acFailure = new DmxAcFailureComboBox();
            AddElementControls(acFailLabel, _acFailure);

            _sendLabel = new SelmerelLabel();
            AddElementControls(null, _sendLabel);

            _footprintLabel = new SelmerelLabel()
            {
                Margin = new Thickness(12),
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            }.Also(label =>
            {
                _elementGrid.Children_Add(label, column: 0, row: _elementIndex);
                _elementGrid.RowDefinitions[_elementIndex].Height = GridLength.Auto;
                Grid.SetColumnSpan(label, 2);
            });

            _sendingToast = new Frame()
            {
                BackgroundColor = Color.FromUint(0xDD_AA_AA_AA),
                VerticalOptions = LayoutOptions.End,
                TranslationY = SelmerelSizes.StandardHeight,
                Padding = new Thickness(20, 0, 20, 0),
                Content = new SelmerelLabel()
                {
                    Text = Localization.Current.dmx_settings_send_wait_message,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                },
            };
            _elementGrid.Children_Add(_sendingToast, column: 1, row: addressRowIndex);
        }

        private void AddressOffsetValueChangedHandler(int? oldValue, int? newValue)
        {
            if (!newValue.HasValue)
            {
                return;
            }

            _addressControl.IncrementOffset = newValue.Value;
        }

        private void InitControls()
        {
            _models.Data = DmxModelRepository.GetModelData(SelmerelPref.talkbackplus);
            _models.NoSelectableValue = -1;
            _models.ValueChanged += ModelChangedCommandHandler;

            _controller = new DmxController(_strobeControl, _addressControl, _table, _search, _inputSelect, _failure, _acFailure, _dimmerCurveRow, _dimmerCurve, _pixelsRow, _pixelsControl, _fanRow, _fanControl);
            _controller.AX = true;
            _controller.AddressChanged += address =>
            {
                RestartSendIfNeeded();
            };
            _controller.InputSelectChanged += inputSelect =>
            {
                RefreshCrmxLinkKey();
            };
            _controller.FootprintsChanged += ControllerFootprintsChangedHandler;

            _sendButton.Clicked += SendButtonClickedHandler;

            Load();
            RefreshCrmxLinkKey();
            IsSending = false;
        }

        protected override void OnDisappearing()
        {
            StopSend();
            Save();
            base.OnDisappearing();
        }

        private async void CrmxLinkKeyClickedHandler(object sender, EventArgs e)
        {
            var key = SelmerelPref.crmx_link_key;
            var mode = SelmerelPref.crmx_link_key_mode;
            var universe = SelmerelPref.crmx_link_key_universe;
            var popup = new CrmxLinkKeyPopup(key, mode, universe, true);
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result == PopupResult.Cancel) // Back
            {
                return;
            }

            key = popup.Key;
            mode = popup.Mode;
            universe = popup.Universe;
            if (result == PopupResult.Additional) // Stop linking
            {
                key = "";
            }

            SelmerelPref.crmx_link_key = key;
            SelmerelPref.crmx_link_key_mode = mode;
            SelmerelPref.crmx_link_key_universe = universe;
            RefreshCrmxLinkKey();
        }

        private void RefreshCrmxLinkKey()
        {
            var key = SelmerelPref.crmx_link_key;
            if (string.IsNullOrEmpty(key))
            {
                _crmxLinkKey.Text = Localization.Current.todo_crmx_dont_link;
                return;
            }

            var crmxLabels = new string[] { "CRMX Classic", "CRMX²" };
            var mode = crmxLabels[SelmerelPref.crmx_link_key_mode.ToInt()];
            _crmxLinkKey.Text = $"{key} {mode} (Universe:{CrmxTools.GetLumenRadioUniverseName(SelmerelPref.crmx_link_key_universe)})";
        }

        private void OnAddressIncrementing(bool increment)
        {
            var fixtureNumber = _fixtureNumber.Value;
            if (_addressControl.Value == _addressControl.MinimumValue && !increment)
            {
                return;
            }

            var newFixtureNumber = fixtureNumber + (increment ? 1 : -1);
            if (newFixtureNumber < _fixtureNumber.Min || newFixtureNumber > _fixtureNumber.Max)
            {
                return;
            }

            _fixtureNumber.Value = newFixtureNumber;
        }

        private void OnAddressIncremented(bool increment)
        {
            if (_addressControl.Value == _addressControl.MinimumValue && !increment)
            {
                return;
            }

            UpdateCrmxLinkKeyValue(increment);
        }

        private void UpdateCrmxLinkKeyValue(bool increment)
        {
            if (string.IsNullOrEmpty(SelmerelPref.crmx_link_key))
            {
                return;
            }

            var max = _addressControl.MaximumValue;
            var min = _addressControl.MinimumValue;
            var address = _addressControl.Value;
            var step = _addressControl.Step;

            bool mode = SelmerelPref.crmx_link_key_mode;
            int universe = SelmerelPref.crmx_link_key_universe;
            if (increment && address == min && universe <= 7)
            {
                if (mode)
                {
                    universe = (universe + 1) > 7 ? 0 : (universe + 1);
                }
                else
                {
                    universe = (universe + 2) > 6 ? 0 : (universe + 2);
                }
            }

            SelmerelPref.crmx_link_key_universe = universe;
            RefreshCrmxLinkKey();
        }

        private void FixtureNumberValueChangedHandler(int? oldValue, int? newValue)
        {
            RestartSendIfNeeded();
        }

        private void ControllerFootprintsChangedHandler(List<string> footprints)
        {
            _footprintLabel.Text = string.Join("\n\n", footprints);
        }

        private bool _isSending;
        private bool IsSending
        {
            get => _isSending;
            set
            {
                _isSending = value;
                _models.IsEnabled = !_isSending;
                _inputSelect.IsEnabled = !_isSending;
                _failure.IsEnabled = !_isSending;
                _table.IsEnabled = !_isSending;
                _search.IsEnabled = !_isSending;
                _addressControl.AddressEntry.InputTransparent = _isSending;
                _addressControl.AddressEntry.Opacity = _isSending ? 0.7 : 1.0;
                _dimmerCurve.IsEnabled = !_isSending;
                _acFailure.IsEnabled = !_isSending;
                _strobeControl.IsSending = _isSending;
                _strobeControl.IsEnabled = !_isSending;
                _pixelsControl.IsEnabled = !_isSending;
                _pixelsControl.Opacity = _addressControl.AddressEntry.Opacity;
                _fanControl.IsEnabled = !_isSending;

                _sendButton.Text = _isSending ? Localization.Current.general_done :
                    Localization.Current.general_send;

                var sendStr = "";
                if (_isSending)
                {
                    sendStr = Localization.Current.dmx_settings_sending_2;
                    if (!_sendSilentSwitch.IsToggled)
                    {
                        sendStr = Localization.Current.dmx_settings_sending_1 + "\n" + sendStr;
                    }
                }
                else
                {
                    sendStr = Localization.Current.dmx_settings_send_instuction;
                }
                _sendLabel.Text = sendStr;
                _sendSilentSwitch.IsEnabled = !_isSending;

                _sendingToast.IsVisible = _isSending;
            }
        }

        private void SendButtonClickedHandler(object sender, EventArgs e)
        {
            if (IsSending)
            {
                StopSend();
            }
            else
            {
                StartSend();
            }
        }

        private CancellationTokenSource _sendTcs;
        private bool _sendRestarting;

        private void RestartSendIfNeeded()
        {
            if (!IsSending)
            {
                return;
            }

            _sendRestarting = true;
            StopSend();
        }

        private void StopSend()
        {
            _sendTcs?.Cancel();
            _sendTcs = null;
        }

        private void StartSendConfig()
        {
            var address = _controller.Address;
            var pixels = _controller.Pixels;
            var table = _controller.Table;
            var strobe = _controller.Strobe;
            var failure = _controller.Failure;
            var acFailure = _controller.AcFailure;
            var inputSelect = _controller.InputSelect;
            var dimmer = _controller.Dimmer;
            var fixtureNumber = _fixtureNumber.Value.ToString();
            var fan = _controller.Fan;
            var crmxLinkKey = SelmerelPref.crmx_link_key;
            var crmxLinkKeyMode = SelmerelPref.crmx_link_key_mode;
            var crmxLinkKeyUniverse = SelmerelPref.crmx_link_key_universe;
            bool randomFlashing = _sendSilentSwitch.IsToggled;
            if (!_fixtureNumberSwitch.IsToggled)
            {
                fixtureNumber = null;
            }

            DmxConfigSender.SendConfig(
                address,
                pixels,
                table,
                strobe,
                failure,
                acFailure,
                inputSelect,
                dimmer,
                fixtureNumber,
                crmxLinkKey,
                crmxLinkKeyMode,
                crmxLinkKeyUniverse,
                randomFlashing,
                fan);
        }

        private void StopSendConfig()
        {
            CoreService.Current.StopTransmit(true, 0);
        }

        private void StartSend()
        {
            IsSending = true;
            _sendTcs = new CancellationTokenSource();

            Task.Run(async () =>
            {
                CoreService.Current.Status.DMXAddress = 0;
                StartSendConfig();
                for (int i = 0; i < 30; i++)
                {
                    await Task.Delay(1000, _sendTcs.Token);
                    if (CoreService.Current.Status.DMXAddress != 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _sendingToast.IsVisible = false;
                        });
                    }
                }
            }, _sendTcs.Token).ContinueWith(task =>
            {
                StopSendConfig();
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (_sendRestarting)
                    {
                        _sendRestarting = false;
                        StartSend();
                    }
                    else
                    {
                        IsSending = false;
                    }
                });
            });
        }

        private void Load()
        {
            _models.Value = SelmerelPref.dmx_light_model;
            OnModelChanged();
            _controller.UpdateDmxData(
                SelmerelPref.dmx_address,
                SelmerelPref.dmx_pixels,
                SelmerelPref.dmx_strobe,
                DmxFan.None,
                SelmerelPref.dmx_table,
                SelmerelPref.dmx_inputselect,
                SelmerelPref.dmx_failure,
                SelmerelPref.dmx_dimmer_curve,
                SelmerelPref.ac_failure);
        }

        private void ModelChangedCommandHandler()
        {
            OnModelChanged();
            _controller.ValidateProfile();
            _fanControl.IsVisible = _fanControlLabel.IsVisible = _fanRow.IsVisible;
        }

        private void OnModelChanged()
        {
            var model = _models.Data[_models.Value];
            _controller.SetPixelsCount(model.PixelCountQuarter, model.PixelCountHalf, model.PixelCountAll);
            _controller.AX = model.HasTalkback;
            _controller.IsTitan = model.Id == 8;
            _controller.UpdateInputSource(model.HasXLR, model.HasTalkback);
            _controller.HasFan = model.HasFan;
        }

        private void Save()
        {
            CoreService.Current.StopTransmit(true, 0);
            SelmerelPref.dmx_light_model = _models.Value;
            SelmerelPref.dmx_address = _controller.Address;
            SelmerelPref.dmx_table = _controller.Table;
            SelmerelPref.dmx_inputselect = _controller.InputSelect;
            SelmerelPref.dmx_failure = _controller.Failure;
            SelmerelPref.dmx_dimmer_curve = _controller.Dimmer;
            SelmerelPref.ac_failure = _controller.AcFailure;
            SelmerelPref.dmx_pixels = _controller.Pixels;
            SelmerelPref.dmx_strobe = _controller.Strobe;
            SelmerelPref.dmx_random_flashing = _sendSilentSwitch.IsToggled;
        }
        
        private void FixtureNumberSwitchToggledHandler(object sender, ToggledEventArgs e)
        {
            _fixtureNumber.IsEnabled = e.Value;
        }

        private class PageLabel : SelmerelLabel
        {
            public PageLabel(string text)
            {
                Text = text;
                VerticalOptions = LayoutOptions.CenterAndExpand;
            }
        }
    }
}

#endif // !NANOFRAMEWORK_1_0 && !NANOFRAMEWORK_1_0_SENSOR_CONNECT
