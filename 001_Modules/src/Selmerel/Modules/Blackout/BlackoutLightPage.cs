/*
 * Page that edits the blackout configuration of one light at a time and sends the changed settings
 * to it. The constructor orders the lights against Blackout.Configurations and selects the first
 * pairing, filling a BlackoutData from that light and its configuration. It then builds the grid
 * of controls and a DmxController over them. Changing the name selector reselects a light and
 * configuration, refreshes the controls and rechecks compatibility. Sending builds a package with
 * only the settings that are toggled, not Maintain and different from the stored values, and after
 * success can step on to the next light.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selmerel.Core;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Label = Xamarin.Forms.Label;
using Microsoft.Extensions.DependencyInjection;

namespace JaldaLin
{
    public class BlackoutLightPage : SelmerelPage
    {
        private DmxController _controller;
        private ElementGrid _elementGrid;
        BlackoutAddressControl _addressControl;
        private DmxInputSelectComboBox _inputSelectControl;
        private DmxPixelsControl _pixelsControl;
        private DmxStrobeControl _strobeControl;
        private DmxFanControl _fanControl;
        private ElementGridRow _fanRow;
        private DmxTableComboBox _tableControl;
        private DmxFailureComboBox _failureControl;
        private DmxDimmerCurveComboBox _dimmerControl;
        private DmxAcFailureComboBox _acFailureControl;
        private RuntimeComboBox _runtimeControl;
        private TextComboBox<int> _nameControl;

        private Label _dimmerLabel;
        private Label _pixelsLabel;
        private ElementGridRow _dimmerRow;
        private ElementGridRow _pixelsRow;

        private Switch _addressSwitch;
        private Switch _pixelsSwitch;
        private Switch _strobeSwitch;
        private Switch _tableSwitch;
        private Switch _failureSwitch;
        private Switch _dimmerSwitch;
        private Switch _acFailureSwitch;
        private Switch _runtimeSwitch;

        /// <summary>
        /// Lights being configured, reordered by SortLights when there is more than one; the name
        /// selector's value minus one indexes into this sequence.
        /// </summary>
        private IEnumerable<ILight> _lights;
        private BlackoutData _data;
        private ILight _currentLight;
        private BlackoutConfiguration _currentConfiguration;

        /// <summary>
        /// When true, the configuration is looked up by the light's DMX address instead of by
        /// index, and the name selector is disabled.
        /// </summary>
        private readonly bool _singleLight;

        public BlackoutLightPage(IEnumerable<ILight> lights, bool singleLight = false)
        {
            _singleLight = singleLight;
            _lights = lights;
            _data = new BlackoutData();
            Title = "Blackout Configuration";

            if (lights.Count() > 1)
            {
                SortLights();
            }

            // Must run before CreateControls, which checks whether _currentConfiguration is in
            // Blackout.Configurations and reads _data.Runtime, and before CreateDmxController,
            // which reads the pixel counts from _data.
            SelectConfiguration(0);

            CreateControls();
            // Comes after CreateControls because the controller is built from the controls it
            // creates.
            CreateDmxController();

            var button = new TextButton
            {
                Text = "Back to Blackout",
                Command = new Command(Blackout.ExitToBlackout),
                BackgroundColor = Colors.Transparent
            };


            AddNavigationBarItem(button);
        }

        /// <summary>
        /// Rebuilds _lights so that position i pairs with configuration i. For each configuration
        /// it takes an unused light with the same DMX address, else the unused light at the same
        /// index, else the first unused light, and stops when none is left. Example: configurations
        /// at 10 and 20 with lights A at 20 and B at 5 give A for 10 (index 0, no address match),
        /// then B for 20, since A is already taken. Lights beyond the number of configurations are
        /// dropped.
        /// </summary>
        private void SortLights()
        {
            var configs = Blackout.Configurations;

            var list = new List<ILight>();

            foreach (var config in configs)
            {
                var light = _lights.FirstOrDefault(l => l.DmxAddress == config.Address && !list.Contains(l));
                if (light == null)
                {
                    var i = configs.IndexOf(config);
                    light = _lights.ElementAtOrDefault(i);
                    if (light == null || list.Contains(light))
                        light = _lights.FirstOrDefault(l => !list.Contains(l));
                    if (light == null)
                        break;
                }

                list.Add(light);
            }


            _lights = list;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CheckConfiguration();
        }

        /// <summary>
        /// Warns when the light reports a whole-fixture pixel count of 1 while the stored pixels
        /// setting is above 0. It also warns when the controller's table, strobe or pixels value
        /// differs from a non-null value in the current configuration. Example: PixelCountAll 1
        /// with Pixels cast to 2 shows the alert.
        /// </summary>
        private void CheckConfiguration()
        {
            var p = (int)_data.Pixels.Get();
            var count = _data.PixelCountAll.Get();

            bool incompat = _controller.Table != _currentConfiguration.Table && _currentConfiguration.Table != null ||
                            _controller.Strobe != _currentConfiguration.Strobe && _currentConfiguration.Strobe != null;

            bool pix = _controller.Pixels != _currentConfiguration.Pixels && _currentConfiguration.Pixels != null;

            if (count == 1 && p > 0 || incompat || pix)
            {
                SelmerelNavigation.Current.DisplayAlert("Сonfiguration not compatible with selected lights");
            }
        }


        /// <summary>
        /// Clears _data, then adds each light's reported settings and product pixel counts to the
        /// accumulators, and finally sets each accumulator's value from the configuration.
        /// </summary>
        private void UpdateData(IEnumerable<ILight> lights, BlackoutConfiguration configuration)
        {
            _data.Clear();

            if (_lights != null)
            {
                foreach (var light in lights)
                {
                    _data.Address.Add(light.DmxAddress);
                    _data.Pixels.Add(light.DmxPixels);
                    _data.Strobe.Add(light.DmxStrobe);
                    _data.Table.Add(light.DmxTable);
                    _data.Failure.Add(light.DmxFail);
                    _data.DimmerCurve.Add(light.DmxDimmerCurve);
                    _data.AcFailure.Add(light.AcFailure);
                    _data.Runtime.Add(light.Runtime);

                    var hasXlr = false;

                    var pixQuorter = 1;
                    var pixHalf = 1;
                    var pixAll = 1;

                    // When no product info is found, the light counts as 1 pixel for quarter, half
                    // and whole and as having no XLR.
                    var info = ProductRepository.GetProduct(light.ProdId, light.HwRev);
                    if (info != null)
                    {
                        hasXlr = info.HasXLR;
                        pixQuorter = info.PixelCountQuarter;
                        pixHalf = info.PixelCountHalf;
                        pixAll = info.PixelCountAll;
                    }
                    
                    _data.PixelCountQuarter.Add(pixQuorter);
                    _data.PixelCountHalf.Add(pixHalf);
                    _data.PixelCountAll.Add(pixAll);
                
                    _data.HasXlr.Add(hasXlr);
                }
            }
            var action = configuration;

            _data.Address.SetValue(action.Address);
            _data.Pixels.SetValue(action.Pixels);
            _data.Strobe.SetValue(action.Strobe);
            _data.Table.SetValue(action.Table);
            _data.Failure.SetValue(action.Failure);
            _data.DimmerCurve.SetValue(action.DimmerCurve);
            _data.AcFailure.SetValue(action.AcFailure);
            _data.Runtime.SetValue(action.Runtime);
            
            // If the lights disagree on any of the three pixel counts, all three are set to 1.
            if (!SamePixels())
            {
                _data.PixelCountQuarter.SetValue(1);
                _data.PixelCountHalf.SetValue(1);
                _data.PixelCountAll.SetValue(1);
            }
        }

        private bool SamePixels()
        {
            return _data.PixelCountQuarter.Same && _data.PixelCountHalf.Same && _data.PixelCountAll.Same;
        }

        private void CreateControls()
        {
            // Address choices are the configurations' non-null addresses, and are null when the
            // current configuration is not found in Blackout.Configurations.
            var hasConfigurations = Blackout.Configurations.Contains(_currentConfiguration);
            var addresses = hasConfigurations
                ? Blackout.Configurations
                    .Where(x => x.Address != null)
                    .Select(x => x.Address.Value)
                    : null;

            _elementGrid = new ElementGrid(11, 2, 5)
            {
                Padding = SelmerelSizes.Spacing
            };
            _elementGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var count = 0;

            // Missing names become empty strings, so the selector keeps one entry per
            // configuration.
            var names = Blackout.Configurations
                .Select(x => x.Name)
                .Select(x => x ?? string.Empty)
                .ToList();

            // The name row appears only when some configuration has a name and the current one is
            // in the list; otherwise _nameControl stays null, which UpdateControls and SendHandler
            // check for.
            if (names.Any(x => !string.IsNullOrEmpty(x)) & hasConfigurations)
            {
                // An empty entry is inserted at key 0, so key i+1 names configuration i. Example:
                // names A and B give keys 0 (empty), 1 A and 2 B.
                names.Insert(0, string.Empty);
                var dic = names.Select((x, i) => new { x, i }).ToDictionary(p => p.i, p => p.x);

                _nameLabel = new SelmerelLabel
                {
                    Text = Localization.Current.general_name
                };
                _nameControl = new TextComboBox<int>
                {
                    Data = dic
                };
                _nameControl.ValueChanged += CurrentConfigurationChanged;

                _elementGrid.AddElementControls(count, _nameLabel, _nameControl);
                count++;
            }
            var addressLabel = new SelmerelLabel { Text = Localization.Current.dmx_settings_start_from_title };
            _addressControl = new BlackoutAddressControl(addresses);
            _elementGrid.AddElementControls(count, addressLabel, _addressControl);
            _addressSwitch = AddSwitch(count);

            _pixelsLabel = new SelmerelLabel { Text = Localization.Current.dmx_settings_pixels_title };
            _pixelsControl = new DmxPixelsControl();
            // ++count moves each following setting to the next grid row, and each switch goes into
            // column 2 of that same row.
            _pixelsRow = _elementGrid.AddElementControls(++count, _pixelsLabel, _pixelsControl);
            _pixelsSwitch = AddSwitch(count);

            var strobeLabel = new SelmerelLabel { Text = Localization.Current.lights_dmx_strobe };
            _strobeControl = new DmxStrobeControl();
            _elementGrid.AddElementControls(++count, strobeLabel, _strobeControl);
            _strobeSwitch = AddSwitch(count);

            // The fan row is added only when the bridge firmware check passes, and it gets no
            // switch; otherwise _fanRow and _fanControl are still null when passed to the
            // controller.
            if (BridgeData.Current.CheckFirmwareVersion_5_14_0())
            {
                var fanLabel = new SelmerelLabel { Text = Localization.Current.fan_by_dmx };
                _fanControl = new DmxFanControl();

                _fanRow = _elementGrid.AddElementControls(++count, fanLabel, _fanControl);
            }

            var tableLabel = new SelmerelLabel { Text = Localization.Current.lights_dmx_table };
            _tableControl = new DmxTableComboBox();
            _elementGrid.AddElementControls(++count, tableLabel, _tableControl);
            _tableSwitch = AddSwitch(count);

            var failureLabel = new SelmerelLabel { Text = Localization.Current.lights_dmx_failure };
            _failureControl = new DmxFailureComboBox();
            _elementGrid.AddElementControls(++count, failureLabel, _failureControl);
            _failureSwitch = AddSwitch(count);

            _dimmerLabel = new SelmerelLabel { Text = Localization.Current.dmx_channel_dimmer_curve };
            _dimmerControl = new DmxDimmerCurveComboBox();
            _dimmerRow = _elementGrid.AddElementControls(++count, _dimmerLabel, _dimmerControl);
            _dimmerSwitch = AddSwitch(count);

            var failLabel = new SelmerelLabel { Text = Localization.Current.lights_ac_fail };
            _acFailureControl = new DmxAcFailureComboBox();
            _elementGrid.AddElementControls(++count, failLabel, _acFailureControl);
            _acFailureSwitch = AddSwitch(count);

            // The input selector is not placed in the grid; it is only handed to DmxController.
            _inputSelectControl = new DmxInputSelectComboBox();
            var runtimeLabel = new SelmerelLabel { Text = "Runtime" };
            _runtimeControl = new RuntimeComboBox();
            _elementGrid.AddElementControls(++count, runtimeLabel, _runtimeControl);
            // Runtime is read here from _data, which SelectConfiguration filled before this method
            // ran.
            _runtimeControl.Value = _data.Runtime.Get();
            _runtimeSwitch = AddSwitch(count);

            var button = new TextButton
            {
                Text = "Send",
                Command = new Command(() => SendHandler())
            };
            _elementGrid.AddElementControls(++count, button);
            // The Send button spans three columns of its row.
            Grid.SetColumnSpan(button, 3);

            SetScrollContent(_elementGrid);
        }

        /// <summary>
        /// Selector value v maps to light and configuration index v-1. Value 0 (the empty entry)
        /// and values past the light count are ignored.
        /// </summary>
        private void CurrentConfigurationChanged()
        {
            if (_nameControl.Value < 1 || _nameControl.Value > _lights.Count()) return;

            SelectConfiguration(_nameControl.Value - 1);

            UpdateControls();
            CheckConfiguration();
        }

        Label _nameLabel;

        /// <summary>
        /// Takes the light at index. In single-light mode it pairs that light with the first
        /// configuration at the same DMX address, or a new empty one. Otherwise it uses the
        /// configuration at the same index, which must exist or ElementAt throws. The data is then
        /// rebuilt from that one light.
        /// </summary>
        private void SelectConfiguration (int index)
        {
            _currentLight = _lights.ElementAt(index);

            _currentConfiguration = _singleLight
                ? Blackout.Configurations.FirstOrDefault(x => x.Address == _currentLight.DmxAddress) ??
                  new BlackoutConfiguration()
                : Blackout.Configurations.ElementAt(index);

            UpdateData(new []{ _currentLight }, _currentConfiguration);
        }

        /// <summary>
        /// Adds a switch in column 2 of the given row. Switches start toggled on and hidden, so
        /// unless something else changes them every setting passes the toggle check in SendHandler.
        /// </summary>
        private Switch AddSwitch(int elementIndex)
        {
            var s = new Switch
            {
                VerticalOptions = LayoutOptions.Center,
                OnColor = SelmerelColors.AccentColor,
                Margin = new Thickness(SelmerelSizes.Spacing, 0),
                IsToggled = true,
                IsVisible = false
            };
            _elementGrid.Children_Add(s, 2, elementIndex);
            return s;
        }

        /// <summary>
        /// Passes null for one of the controller's inputs, sets IsTitan when any light has ProdId
        /// 38, and hands over the pixel counts from _data, which UpdateData may have reset to 1.
        /// </summary>
        void CreateDmxController()
        {
            _controller = new DmxController(_strobeControl,
                _addressControl,
                _tableControl,
                null, _inputSelectControl,
                _failureControl,
                _acFailureControl,
                _dimmerRow, _dimmerControl,
                _pixelsRow, _pixelsControl,
                _fanRow, _fanControl);
            _controller.AX = true;
            _controller.IsTitan = _lights?.Any(l => l.ProdId == 38) ?? false;
            _controller.SetPixelsCount(_data.PixelCountQuarter.Get(), _data.PixelCountHalf.Get(), _data.PixelCountAll.Get());


            UpdateControls();
        }

        private void UpdateControls()
        {
            var dAddr = _data.Address.Get();
            var dPix = _data.Pixels.Get();
            var dTab = _data.Table.Get();
            var dFail = _data.Failure.Get();
            var dDimmer = _data.DimmerCurve.Get();
            var dAcf = _data.AcFailure.Get();
            var strobe = _data.Strobe.Get();

            // The fan and the argument after the table are passed as -2; the rest come from the
            // accumulators for the current light.
            _controller.UpdateDmxData(dAddr, dPix, strobe, (DmxFan)(-2), 
                dTab, -2, dFail, dDimmer, dAcf);
            _runtimeControl.Value = _data.Runtime.Get();

            // Without a name selector there is no position label or selector to update.
            if (_nameControl == null) return;

            if (_lights.Count() > 1)
            {
                var index = _lights.ToList().IndexOf(_currentLight);
                // With several lights the label shows the position, for example "2 from 5" for the
                // second light.
                _nameLabel.Text = $"{index + 1} from {_lights.Count()}";
            }
            
            // Keeps the selector in step with the current configuration, whose key is its index
            // plus one; a configuration not in the list leaves the selector unchanged.
            var hc = Blackout.Configurations.IndexOf(_currentConfiguration);
            if (hc >= 0 && hc != _nameControl.Value - 1)
            {
                _nameControl.Value = hc + 1;
            }

            _nameControl.IsEnabled = !_singleLight;
        }

        async void SendHandler()
        {
            // Without lights nothing is sent; a simulation alert is shown instead.
            if (_lights == null)
            {
                SelmerelNavigation.Current.DisplayAlert("Simlation. Configuration sent!");
                return;
            }

            var package = new BlackoutConfigPackage
            {
                Name = _currentConfiguration.Name
            };

            if (_addressSwitch?.IsToggled == true)
            {
                var c = _addressControl.Value;
                // The address is sent only when it is positive and differs from the stored address
                // value.
                if (c > 0 && c != _data.Address.Value)
                {
                    package.Address = _addressControl.Value;
                }
            }

            // Besides the toggle, change and Maintain checks used for the other settings, pixels
            // are sent only when the controller's whole-fixture pixel count is not 1.
            if (_pixelsSwitch.IsToggled && _controller.PixelCountAll != 1 &&
                _data.Pixels.Value != _pixelsControl.Pixels && _pixelsControl.Pixels != DmxPixels.Maintain)
            {
                package.Pixels = _pixelsControl.Pixels;
            }

            if (_tableSwitch.IsToggled && _tableControl.Value != DmxTable.Maintain &&
                _data.Table.Value != _tableControl.Value)
            {
                package.Table = _tableControl.Value;
            }

            if (_strobeSwitch.IsToggled && _strobeControl.Strobe != DmxStrobe.Maintain &&
                _data.Strobe.Value != _strobeControl.Strobe)
            {
                package.Strobe = _strobeControl.Strobe;
            }

            if (_failureSwitch.IsToggled && _failureControl.Value != DmxFailure.Maintain &&
                _data.Failure.Value != _failureControl.Value)
            {
                package.Failure = _failureControl.Value;
            }

            if (_dimmerSwitch.IsToggled && _dimmerControl.Value != DmxDimmerCurve.Maintain &&
                _data.DimmerCurve.Value != _dimmerControl.Value)
            {
                package.DimmerCurve = _dimmerControl.Value;
            }


            if (_acFailureSwitch.IsToggled && _acFailureControl.Value != DmxAcFailure.Maintain &&
                _data.AcFailure.Value != _acFailureControl.Value)
            {
                package.AcFailure = _acFailureControl.Value;
            }

            // Runtime excludes -1 the way the other settings exclude Maintain.
            if (_runtimeSwitch.IsToggled && _runtimeControl.Value != -1 &&
                _data.Runtime.Value != _runtimeControl.Value)
            {
                package.Runtime = _runtimeControl.Value;
            }

            // Settings that fail their checks are left unassigned in the package, which goes to
            // Blackout.SendConfiguration together with the current light.
            var success = await Blackout.SendConfiguration(package, _currentLight);
            if (success)
            {
                var lightName = string.IsNullOrEmpty(package.Name) ? _currentLight.Name : package.Name;
                var next = false;
                var message = $"Configuration sent to \"{lightName}\" light";


                // Next Light is offered only while the selector value is below the light count, so
                // not for the last light. Example: with 3 lights and value 2, accepting moves to
                // value 3.
                if (_nameControl != null && _nameControl.Value < _lights.Count())
                {
                    next = await SelmerelNavigation.Current.CreateAlert()
                        .SetTitle("")
                        .SetMessage(message)
                        .AddAccept("Next Light")
                        .AddCancel()
                        .DisplayConfirmation();
                }
                else
                {
                    await SelmerelNavigation.Current.DisplayAlert(message);
                }

                if (next && _nameControl.Value < _lights.Count())
                {
                    _nameControl.Value += 1;
                    // CurrentConfigurationChanged is called directly after the value is raised, so
                    // the page switches light and configuration here.
                    CurrentConfigurationChanged();
                }
            }

            // Runs whether or not the send succeeded; once every light is configured, the user can
            // go back to Blackout or go to JaldaLin.
            if (Blackout.AllLightsAreConfigured)
            {
                await SelmerelNavigation.Current.CreateActionSheet()
                    .SetTitle("All lights are configured")
                    .AddItem("Back to Blackout", Blackout.ExitToBlackout)
                    .AddItem("Go to JaldaLin", Blackout.ExitToSelmerel)
                    .Display();
            }
        }
    }
}
