/*
 * Coordinates the DMX settings widgets of one page. It subscribes to their change events and
 * re-raises them as its own events, and `UpdateDmxData` applies incoming device values back to the
 * widgets. Pixels, strobe, fan and AX state decide which table items the table combo box offers
 * and whether the table and search controls are enabled. Pixels, strobe, table and address produce
 * a footprint list through `DmxFootprintBuilder`, which sets the address step and is published via
 * `FootprintsChanged`. Optional arguments use `NoChange` enums and -2 ints as "leave as is", and
 * -1 means an undefined address.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Receives all of its controls from the constructor and never creates any; the fan row and
    /// search button may be null, but every other control needs to be non-null because the
    /// constructor subscribes to it directly.
    /// </summary>
    public class DmxController
    {
        private readonly DmxStrobeControl _strobeControl;
        private readonly DmxFanControl _fanControl;
        private readonly ElementGridRow _fanRow;
        private readonly IDmxAddressControl _addressControl;
        private readonly DmxTableComboBox _tableControl;
        private readonly DmxSearchButton _searchControl;
        private readonly IDmxInputSelectComboBox _inputSelectControl;
        private readonly DmxFailureComboBox _failureControl;
        private readonly DmxAcFailureComboBox _acFailureControl;
        private readonly ElementGridRow _dimmerRow;
        private readonly DmxDimmerCurveComboBox _dimmerControl;
        private readonly ElementGridRow _pixelsRow;
        private readonly DmxPixelsControl _pixelsControl;

        /// <summary>
        /// The pixel counts for the quarter, half and full modes, set by `SetPixelsCount` and read
        /// by `OnUpdate` to size the footprint.
        /// </summary>
        private int _pixelCountHalf;
        private int _pixelCountQuarter;
        private int _pixelCountAll;
        private bool _ax;
        private bool _hasFan;
        /// <summary>
        /// A cache of the last address applied to the control; starting at -2 means the first real
        /// address is never skipped as a duplicate.
        /// </summary>
        private int _address = -2;

        /// <summary>
        /// Reads 0 when the address control is empty. Writes ignore -2 and values equal to the
        /// cache, and -1 clears the control to null.
        /// </summary>
        public int Address
        {
            get => _addressControl.Value ?? 0;
            private set
            {
                if (value == -2) return;
                if (_address == value) return;

                _address = value;
                _addressControl.Value = value == -1 ? null : (int?)value;
            }
        }

        /// <summary>
        /// Makes the address control step by the current footprint size; for example, a six-entry
        /// footprint makes the control move in steps of 6.
        /// </summary>
        private int AddressStep
        {
            set
            {
                if (_addressControl.Step == value) return;

                _addressControl.Step = value;
            }
        }

        public DmxTable Table
        {
            get => _tableControl.Value;
            private set
            {
                _strobeControl.IsEnabled = Table != DmxTable.MultiModePerFixtureOnlyNoStrobe3 &&
                                           Table != DmxTable.MultiModePerFixtureOnly3;

                _pixelsControl.IsEnabled = Table != DmxTable.MultiModePerFixtureOnlyNoStrobe3 &&
                                           Table != DmxTable.MultiModePerFixtureOnly3;

                _strobeControl.Opacity = _pixelsControl.Opacity = _strobeControl.IsEnabled ? 1.0 : 0.6;

                // Returning on an equal value means the control is written only when the table
                // actually changes.
                if (_tableControl.Value == value) return;
                _tableControl.Value = value;
            }
        }

        public int InputSelect
        {
            get => _inputSelectControl.Value;
            private set
            {
                if (_inputSelectControl.Value == value) return;

                _inputSelectControl.Value = value;
            }
        }

        public DmxStrobe Strobe
        {
            get => _strobeControl.Strobe;
            private set
            {
                if (_strobeControl.Strobe == value) return;

                _strobeControl.Strobe = value;
            }
        }
        
        public DmxFan Fan
        {
            get => _fanControl.Fan;
            private set
            {
                if (_fanControl.Fan == value) return;

                _fanControl.Fan = value;
            }
        }

        /// <summary>
        /// Strobe visibility is recomputed before the equality check, so it follows the pixel mode
        /// even when the value is unchanged. Single strobe shows for `None` or for AX devices, and
        /// multi strobe shows for any mode except `None`.
        /// </summary>
        public DmxPixels Pixels
        {
            get => _pixelsControl.Pixels;
            private set
            {
                _strobeControl.IsSingleVisible = value == DmxPixels.None || AX;
                _strobeControl.IsStrobeMultiVisible = value != DmxPixels.None;

                if (_pixelsControl.Pixels == value) return;
                _pixelsControl.Pixels = value;
            }
        }

        public DmxFailure Failure
        {
            get => _failureControl.Value;
            private set
            {
                if (_failureControl.Value == value) return;

                _failureControl.Value = value;
            }
        }

        public DmxDimmerCurve Dimmer
        {
            get => _dimmerControl.Value;
            private set
            {
                if (_dimmerControl.Value == value) return;

                _dimmerControl.Value = value;
            }
        }

        public DmxAcFailure AcFailure
        {
            get => _acFailureControl.Value;
            private set
            {
                if (_acFailureControl.Value == value) return;

                _acFailureControl.Value = value;
            }
        }

        /// <summary>
        /// Exposes only the full-mode count.
        /// </summary>
        public int PixelCountAll => _pixelCountAll;

        public event Action<int> AddressChanged = _ => { };
        /// <summary>
        /// The only event without a no-op default, so it is raised with a null check in
        /// `OnProfileChanged`.
        /// </summary>
        public event Action<DmxPixels, DmxStrobe, DmxTable, DmxFan> ProfileChanged;
        public event Action<DmxFailure> FailureChanged = _ => { };
        public event Action<DmxAcFailure> AcFailureChanged = _ => { };
        public event Action<DmxDimmerCurve> DimmerChanged = _ => { };
        public event Action<int> InputSelectChanged = _ => { };
        public event Action<List<string>> FootprintsChanged = _ => { };

        /// <summary>
        /// Stores the three pixel counts and passes them to the pixels control. A device with a
        /// single pixel in total is forced to `None` and the pixels row is hidden; otherwise the
        /// row is shown. The footprint is then recalculated, because its size depends on these
        /// counts.
        /// </summary>
        public void SetPixelsCount(int quarter, int half, int all)
        {
            _pixelCountAll = all;
            _pixelCountHalf = half;
            _pixelCountQuarter = quarter;

            _pixelsControl.SetPixelCounts(quarter, half, all);

            if (_pixelCountAll == 1)
            {
                if (Pixels != DmxPixels.None) Pixels = DmxPixels.None;
                _pixelsRow.IsVisible = false;
                _pixelsControl.IsVisible = false;
            }
            else
            {
                _pixelsRow.IsVisible = true;
                _pixelsControl.IsVisible = true;
            }

            OnUpdate();
        }

        /// <summary>
        /// Only AX devices show the dimmer row. Changing this flag also changes single-strobe
        /// visibility and the rules in `UpdateTableItems`, so the table items are rebuilt.
        /// </summary>
        public bool AX
        {
            get => _ax;
            set
            {
                _ax = value;

                _dimmerRow.IsVisible = _ax;
                _strobeControl.IsSingleVisible = Pixels == DmxPixels.None || _ax;

                UpdateTableItems();
            }
        }

        public bool HasFan
        {
            get => _hasFan;
            set
            {
                _hasFan = value;

                // The fan row shows only when the device has a fan and the bridge firmware check
                // passes; a missing fan row is tolerated.
                if (_fanRow != null)
                    _fanRow.IsVisible = _hasFan && BridgeData.Current.CheckFirmwareVersion_5_14_0();

                UpdateTableItems();
            }
        }

        public bool IsTitan { get; set; }

        public DmxController(
            DmxStrobeControl strobeControl,
            IDmxAddressControl addressControl,
            DmxTableComboBox tableControl,
            DmxSearchButton searchControl,
            IDmxInputSelectComboBox inputSelectControl,
            DmxFailureComboBox failureControl,
            DmxAcFailureComboBox acFailureControl,
            ElementGridRow dimmerRow,
            DmxDimmerCurveComboBox dimmerControl,
            ElementGridRow pixelsRow,
            DmxPixelsControl pixelsControl,
            ElementGridRow fanRow,
            DmxFanControl fanControl)
        {
            _fanRow = fanRow;
            _fanControl = fanControl;
            _strobeControl = strobeControl;
            _addressControl = addressControl;
            _tableControl = tableControl;
            _searchControl = searchControl;
            _inputSelectControl = inputSelectControl;
            _failureControl = failureControl;
            _acFailureControl = acFailureControl;
            _dimmerRow = dimmerRow;
            _dimmerControl = dimmerControl;
            _pixelsRow = pixelsRow;
            _pixelsControl = pixelsControl;

            // The controls' events are routed into the handlers below, so each user change updates
            // both the controller's state and its subscribers.
            _tableControl.ValueChanged += TableChangedHandler;

            _strobeControl.StrobeChanged += StrobeChangedHandler;
            _fanControl.FanChanged += FanChangedHandler;
            _pixelsControl.PixelsChanged += PixelsChangedHandler;

            _addressControl.ValueChanged += AddressValueChangedHandler;

            _failureControl.ValueChanged += FailureChangedHandler;
            _acFailureControl.ValueChanged += AcFailureChangedHandler;
            _dimmerControl.ValueChanged += DimmerChangedHandler;
            _inputSelectControl.ValueChanged += InputSelectChangedHandler;
        }

        private void FanControlOnFanChangedHandler(DmxFan fan)
        {
            OnProfileChanged(fan: fan);
            UpdateDmxData(fan: fan);
        }

        private void InputSelectChangedHandler()
        {
            InputSelectChanged(_inputSelectControl.Value);
        }

        private void DimmerChangedHandler()
        {
            DimmerChanged(_dimmerControl.Value);
        }

        private void AcFailureChangedHandler()
        {
            AcFailureChanged(_acFailureControl.Value);
        }

        private void FailureChangedHandler()
        {
            FailureChanged(_failureControl.Value);
        }

        /// <summary>
        /// `ProfileChanged` is suppressed while the current pixel mode is `Undefined`.
        /// `UpdateDmxData` still runs so that strobe visibility, table items and the footprint
        /// follow the new value.
        /// </summary>
        private void PixelsChangedHandler(DmxPixels pixels, DmxPixels oldPixels)
        {
            if (Pixels != DmxPixels.Undefined)
                OnProfileChanged(pixels);

            UpdateDmxData(pixels: pixels);
        }

        private void StrobeChangedHandler(DmxStrobe strobe)
        {
            OnProfileChanged(strobe: strobe);
            UpdateDmxData(strobe: strobe);
        }

        private void FanChangedHandler(DmxFan fan)
        {
            OnProfileChanged(fan: fan);
            UpdateDmxData(fan: fan);
        }

        private void TableChangedHandler()
        {
            var table = _tableControl.Value;
            OnProfileChanged(table: table);
            UpdateDmxData(table: table);
        }

        private void AddressValueChangedHandler(int? oldValue, int? newValue)
        {
            // A cleared address field produces no event and no footprint recalculation.
            if (!newValue.HasValue) return;

            AddressChanged(newValue.Value);
            UpdateDmxData(address: newValue.Value);
        }

        /// <summary>
        /// Asks the table combo box to rebuild its items for the current AX, fan, strobe and pixel
        /// values. Its boolean result enables or disables both the table control and the search
        /// button.
        /// </summary>
        private void UpdateTableItems()
        {
            var strobe = Strobe;
            var pixels = Pixels;
            var fan = Fan;

            // On an AX device with a single pixel, per-pixel modes do not apply, so known values
            // are reduced before the query. For example, Half with Single becomes `None` pixels
            // with `None` strobe, while Continuous strobe stays unchanged.
            if (strobe != DmxStrobe.Undefined && pixels != DmxPixels.Undefined && AX && _pixelCountAll == 1)
            {
                pixels = DmxPixels.None;
                strobe = strobe == DmxStrobe.Single ? DmxStrobe.None : strobe;
            }

            var res = _tableControl.UpdateData(AX, fan, strobe, pixels);

            _tableControl.IsEnabled = res;
            if (_searchControl != null) _searchControl.IsEnabled = res;
        }

        /// <summary>
        /// Builds the text items for the input-source picker. -1 is the "--" placeholder, `Wired`
        /// appears only when XLR is present, `Crmx` appears only when CRMX is present, and the
        /// remaining sources are always listed.
        /// </summary>
        public void UpdateInputSource(bool xlr, bool crmx)
        {
            var temp = new Dictionary<int, string>
            {
                {-1, "--"},
                {(int) DmxInputSource.Automatic, Localization.Current.dmx_settings_input_source_auto}
            };

            if (xlr)
                temp.Add((int) DmxInputSource.Wired, Localization.Current.dmx_settings_input_source_wired_dmx);

            temp.Add((int) DmxInputSource.AppControl, Localization.Current.dmx_settings_input_source_app_control);
            temp.Add((int) DmxInputSource.Standalone, Localization.Current.dmx_settings_input_source_standalone);

            if (crmx)
                temp.Add((int) DmxInputSource.Crmx, Localization.Current.dmx_settings_input_source_crmx);

            temp.Add((int) DmxInputSource.Selmerel, Localization.Current.dmx_settings_input_source_art3_dmx);

            _inputSelectControl.UpdateItems(temp);
        }

        /// <summary>
        /// Uses the same keys and presence rules as `UpdateInputSource`, but the values are image
        /// file names for the icon variant of the picker.
        /// </summary>
        public void UpdateInputSourceIcons(bool xlr, bool crmx)
        {
            var temp = new Dictionary<int, string>
            {
                {-1, "icon_input_undefined.png"},
                {(int) DmxInputSource.Automatic, "icon_input_auto.png"}
            };

            if (xlr)
                temp.Add((int) DmxInputSource.Wired, "icon_input_xlr.png");

            temp.Add((int) DmxInputSource.AppControl, "icon_input_app.png");
            temp.Add((int) DmxInputSource.Standalone, "icon_input_standalone.png");

            if (crmx)
                temp.Add((int) DmxInputSource.Crmx, "icon_input_crmx.png");

            temp.Add((int) DmxInputSource.Selmerel, "icon_input_selmerel_dmx.png");

            _inputSelectControl.UpdateItems(temp);
        }

        /// <summary>
        /// Works out how many pixels and strobes the current profile uses and rebuilds the
        /// footprint. Quarter, Half and Full take the stored counts, and any other mode counts as 1
        /// pixel. Strobe `None` counts 1, `Single` counts one per pixel, and other strobe modes
        /// count 0. For example, Half with a half count of 4 and Single strobe gives 4 pixels and 4
        /// strobes.
        /// </summary>
        private void OnUpdate()
        {
            var pixels = 1;

            if (Pixels == DmxPixels.Quarter)
                pixels = _pixelCountQuarter;
            else if (Pixels == DmxPixels.Half)
                pixels = _pixelCountHalf;
            else if (Pixels == DmxPixels.Full)
                pixels = _pixelCountAll;

            var strobes = 0;

            switch (Strobe)
            {
                case DmxStrobe.None:
                    strobes = 1;
                    break;
                case DmxStrobe.Single:
                    strobes = pixels;
                    break;
            }
            
            var hasFan = Fan == DmxFan.On;
            
            var footprints = DmxFootprintBuilder.Build(Address, pixels, Table, strobes, hasFan);
            // When the builder returns null, the address step and the last published footprints
            // stay as they were.
            if (footprints == null) return;

            AddressStep = footprints.Count;
            FootprintsChanged(footprints);
        }

        /// <summary>
        /// Public entry for applying a profile. It pushes the values into the widgets first and
        /// then raises `ProfileChanged` with the same arguments, so subscribers see `NoChange` for
        /// the parts that were not given.
        /// </summary>
        public void ChangeProfile(
            DmxPixels pixels = DmxPixels.NoChange,
            DmxStrobe strobe = DmxStrobe.NoChange,
            DmxTable table = DmxTable.NoChange,
            DmxFan fan = DmxFan.NoChange)
        {
            UpdateDmxData(-2, pixels, strobe, fan, table);
            OnProfileChanged(pixels, strobe, table, fan);
        }

        //NOTE: DO NOT PUT THESE CALLS INSIDE PIXELS. STROBE OR TABLE PROPERTIES 
        private void OnProfileChanged(
            DmxPixels pixels = DmxPixels.NoChange,
            DmxStrobe strobe = DmxStrobe.NoChange,
            DmxTable table = DmxTable.NoChange,
            DmxFan fan = DmxFan.NoChange)
        {
            // The Titan warning check runs before subscribers are told about the new profile.
            ValidateProfile();

            ProfileChanged?.Invoke(pixels, strobe, table, fan);
        }

        /// <summary>
        /// Shows an alert only for the two Titan warnings; `None` leaves the message null, so no
        /// alert is shown.
        /// </summary>
        public void ValidateProfile()
        {
            var warning = GetWarning();

            string message = null;
            switch (warning)
            {
                case DmxWarning.TitanWiredDmxAddress_2:
                    message = Localization.Current.dmx_warning_titan_wired_dmx_address_2;
                    break;
                case DmxWarning.TitanWiredDmx_3:
                    message = Localization.Current.dmx_warning_titan_wired_dmx_3;
                    break;
            }

            if (!string.IsNullOrEmpty(message))
            {
                SelmerelNavigation.Current.DisplayAlert(message);
            }
        }

        /// <summary>
        /// Only applies to Titan devices in `Full` pixel mode. With Continuous strobe, only
        /// `Mode3_9chWithLinkKey` warns (`Address_2`). With any other strobe, `Mode1_6ch` and
        /// `Mode3_7ch` give `Address_2` and `Mode3_9chWithLinkKey` gives `Dmx_3`.
        /// </summary>
        private DmxWarning GetWarning()
        {
            if (IsTitan && Pixels == DmxPixels.Full)
            {
                if (Strobe == DmxStrobe.Continuous)
                {
                    if (Table == DmxTable.Mode3_9chWithLinkKey)
                        return DmxWarning.TitanWiredDmxAddress_2;
                }
                else
                {
                    if (Table == DmxTable.Mode1_6ch || Table == DmxTable.Mode3_7ch)
                        return DmxWarning.TitanWiredDmxAddress_2;
                    if (Table == DmxTable.Mode3_9chWithLinkKey)
                        return DmxWarning.TitanWiredDmx_3;
                }
            }

            return DmxWarning.None;
        }

        /// <summary>
        /// The central way to apply values: every argument left at its default, `NoChange` or -2,
        /// is skipped. The order matters. Pixels, strobe and fan are applied first, then table
        /// items are rebuilt, and the table is set only if that rebuild left the table control
        /// enabled. The footprint is recalculated whenever address or any profile part was given.
        /// </summary>
        public void UpdateDmxData(int address = -2, DmxPixels pixels = DmxPixels.NoChange,
            DmxStrobe strobe = DmxStrobe.NoChange, DmxFan fan = DmxFan.NoChange, DmxTable table = DmxTable.NoChange, int inputSelect = -2,
            DmxFailure failure = DmxFailure.NoChange, DmxDimmerCurve dimmer = DmxDimmerCurve.NoChange,
            DmxAcFailure acFailure = DmxAcFailure.NoChange)
        {
            if (address != -2) Address = address;
            if (pixels != DmxPixels.NoChange) Pixels = pixels;
            if (strobe != DmxStrobe.NoChange) Strobe = strobe;
            if (fan != DmxFan.NoChange) Fan = fan;

            // A table value alone also triggers a rebuild, so the enabled state is current before
            // the guarded table assignment below.
            if (pixels != DmxPixels.NoChange || strobe != DmxStrobe.NoChange || table != DmxTable.NoChange || fan != DmxFan.NoChange)
                UpdateTableItems();

            if (table != DmxTable.NoChange && _tableControl.IsEnabled) Table = table;
            if (inputSelect != -2) InputSelect = inputSelect;
            if (failure != DmxFailure.NoChange) Failure = failure;
            if (dimmer != DmxDimmerCurve.NoChange) Dimmer = dimmer;
            if (acFailure != DmxAcFailure.NoChange) AcFailure = acFailure;

            if (address != -2 || pixels != DmxPixels.NoChange || strobe != DmxStrobe.NoChange || table != DmxTable.NoChange || fan != DmxFan.NoChange)
                OnUpdate();
        }

        /// <summary>
        /// Opens the profile search page and hands it this controller.
        /// </summary>
        public void SearchProfile()
        {
            var page = new DmxProfileSearchPage(this);
            SelmerelNavigation.Current.PushAsync(page);
        }

        /// <summary>
        /// The warnings returned by `GetWarning`; each one selects a localized alert message in
        /// `ValidateProfile`.
        /// </summary>
        public enum DmxWarning
        {
            None = 0,
            TitanWiredDmxAddress_2 = 2,
            TitanWiredDmx_3 = 3
        }
    }
}
