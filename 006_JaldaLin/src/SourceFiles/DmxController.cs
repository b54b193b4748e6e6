/*
 * Binds a fixed set of DMX setting controls to one object that keeps them consistent and reports
 * their changes. Each control's change event is re-raised as a controller event. Pixel, strobe,
 * table and address changes also go through UpdateDmxData, which writes values back into the
 * controls, refreshes which tables are offered and rebuilds the footprint list through OnUpdate.
 * Private setters write a control only when its value differs, and -2 (ProfileValue) as an
 * optional argument means leave that setting unchanged. The pixel counts stored by SetPixelsCount
 * and the AX flag both feed the table choices and the footprint size.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public class DmxController
    {
        private readonly DmxStrobeControl _strobeControl;
        private readonly IDmxAddressControl _addressControl;
        /// <summary>
        /// Dimmer curve combo box and its label, which AX shows or hides together.
        /// </summary>
        private readonly (DmxDimmerCurveComboBox, DoubleLabel) _dimmer;
        /// <summary>
        /// Pixel selector, its label, and the int passed to AddElementControls when the pixel
        /// controls are put back into the grid.
        /// </summary>
        private readonly (DmxPixelsControl, DoubleLabel, int) _pixels;
        private readonly DmxTableComboBox _tableControl;
        private readonly DmxSearchButton _searchControl;
        private readonly IDmxInputSelectComboBox _inputSelectControl;
        private readonly ElementGrid _elementGrid;
        private readonly DmxFailureComboBox _failureControl;
        private readonly DmxAcFailureComboBox _acFailureControl;

        /// <summary>
        /// Per-mode pixel counts from SetPixelsCount; OnUpdate uses them as the footprint's pixel
        /// count, and a count-all of 1 marks a single-pixel device.
        /// </summary>
        private int _pixelCountHalf;
        private int _pixelCountQuarter;
        private int _pixelCountAll;
        private bool _ax;
        /// <summary>
        /// -2 means no address has come from the control yet: ValueChangedHandler then stores the
        /// first value without raising AddressChanged or updating data.
        /// </summary>
        private int _address = -2;
#pragma warning disable CA1720
        public int Address
#pragma warning restore CA1720
        {
            // Reads the control, not _address, so it returns whatever the control currently holds.
            get => _addressControl.DmxAddress;
            private set
            {
                // Skips writing an equal value, except that -1 is always written through to the
                // control.
                if (_address == value && _address != -1)
                {
                    return;
                }
                _address = value;
                _addressControl.DmxAddress = value;
            }
        }

        /// <summary>
        /// Write-only; OnUpdate sets it to the number of footprint entries.
        /// </summary>
        private int AddressStep
        {
            set
            {
                if (_addressControl.DmxAddressStep == value)
                {
                    return;
                }
                _addressControl.DmxAddressStep = value;
            }
        }

        public DmxTable Table
        {
            get => _tableControl.Value;
            private set
            {
                // Enablement and opacity are set before the equality check, so they follow the
                // table even when it is unchanged; the light-show and navy color tables disable
                // strobe and pixel selection and dim both to 0.6.
                _strobeControl.IsEnabled = value != DmxTable.NLightShow && value != DmxTable.NColorNavy;
                _pixels.Item1.IsEnabled = value != DmxTable.NLightShow && value != DmxTable.NColorNavy;
                _strobeControl.Opacity = _pixels.Item1.Opacity = _strobeControl.IsEnabled ? 1.0 : 0.6;
                if (_tableControl.Value == value)
                {
                    return;
                }
                _tableControl.Value = value;
            }
        }

        public int InputSelect
        {
            get => _inputSelectControl.Value;
            private set
            {
                if (_inputSelectControl.Value == value)
                {
                    return;
                }
                _inputSelectControl.Value = value;
            }
        }

        public DmxStrobe Strobe
        {
            get => _strobeControl.Strobe;
            private set
            {
                if (_strobeControl.Strobe == value)
                {
                    return;
                }
                _strobeControl.Strobe = value;
            }
        }

        public DmxPixels Pixels
        {
            get => _pixels.Item1.Pixels;
            private set
            {
                // Single strobe is offered in one-pixel mode or for AX, and multi strobe in every
                // mode except one pixel; both are refreshed before the equality check.
                _strobeControl.IsSingleVisible = value == DmxPixels.PixelOne || AX;
                _strobeControl.IsStrobeMultiVisible = value != DmxPixels.PixelOne;
                if (_pixels.Item1.Pixels == value)
                {
                    return;
                }
                _pixels.Item1.Pixels = value;
            }
        }

        public DmxFailure Failure
        {
            get => _failureControl.Value;
            private set
            {
                if (_failureControl.Value == value)
                {
                    return;
                }
                _failureControl.Value = value;
            }
        }

        public DmxDimmerCurve Dimmer
        {
            get => _dimmer.Item1.Value;
            private set
            {
                if (_dimmer.Item1.Value == value)
                {
                    return;
                }
                _dimmer.Item1.Value = value;
            }
        }

        public DmxAcFailure AcFailure
        {
            get => _acFailureControl.Value;
            private set
            {
                if (_acFailureControl.Value == value)
                {
                    return;
                }
                _acFailureControl.Value = value;
            }
        }

        /// <summary>
        /// ProfileChanged has no default handler and is raised with ?.Invoke; the other events
        /// start with an empty handler so they can be called directly.
        /// </summary>
        public event System.Action<DmxPixels, DmxStrobe, DmxTable> ProfileChanged;
        public event System.Action<int> AddressChanged = (a) => { };
        public event System.Action<DmxFailure> FailureChanged = (a) => { };
        public event System.Action<DmxAcFailure> AcFailureChanged = (a) => { };
        public event System.Action<DmxDimmerCurve> DimmerChanged = (a) => { };
        public event System.Action<int> InputSelectChanged = (a) => { };
        public event System.Action<List<string>> FootprintsChanged = (a) => { };
        public int PixelCountAll => _pixelCountAll;

        public DmxController(DmxStrobeControl strobeControl, IDmxAddressControl addressControl, DmxTableComboBox tableControl, DmxSearchButton searchControl, IDmxInputSelectComboBox inputSelectControl, DmxFailureComboBox failureControl, DmxAcFailureComboBox acFailureControl, ElementGrid elementGrid, (DmxDimmerCurveComboBox, DoubleLabel) dimmer, (DmxPixelsControl, DoubleLabel, int)  pixels)
        {
            _strobeControl = strobeControl;
            _addressControl = addressControl;
            _pixels = pixels;
            _tableControl = tableControl;
            _searchControl = searchControl;
            _inputSelectControl = inputSelectControl;
            _failureControl = failureControl;
            _acFailureControl = acFailureControl;
            _elementGrid = elementGrid;
            _dimmer = dimmer;

            _tableControl.ValueChanged += TableChangedHandler;
            _strobeControl.StrobeChanged += StrobeChangedHandler;
            _pixels.Item1.PixelsChanged += PixelsChangedHandler;
            _addressControl.ValueChanged += ValueChangedHandler;
            _failureControl.ValueChanged += FailureChangedHandler;
            _acFailureControl.ValueChanged += AcFailureChangedHandler;
            _dimmer.Item1.ValueChanged += DimmerChangedHandler;
            _inputSelectControl.ValueChanged += InputSelectChangedHandler;
        }

        private void InputSelectChangedHandler()
        {
            InputSelectChanged(_inputSelectControl.Value);
        }

        private void DimmerChangedHandler()
        {
            DimmerChanged(_dimmer.Item1.Value);
        }

        private void AcFailureChangedHandler()
        {
            AcFailureChanged(_acFailureControl.Value);
        }

        private void FailureChangedHandler()
        {
            FailureChanged(_failureControl.Value);
        }

        private void PixelsChangedHandler(DmxPixels newPixels, DmxPixels oldPixels)
        {
            // The control has already stored newPixels before raising its event, so this skips the
            // profile event when the selection is Empty; only pixels is passed, leaving strobe and
            // table as ProfileValue.
            if (Pixels != DmxPixels.Empty)
            {
                OnProfileChanged(pixels: newPixels);
            }
            // Re-applies the pixels, refreshes the offered tables and rebuilds the footprints.
            UpdateDmxData(pixels: newPixels);
        }

        private void StrobeChangedHandler(DmxStrobe newStrobe)
        {
            // A strobe change always raises ProfileChanged, then refreshes tables and footprints.
            OnProfileChanged(strobe: newStrobe);
            UpdateDmxData(strobe: newStrobe);
        }

        private void TableChangedHandler()
        {
            // The table event carries no argument, so the new value is read from the control.
            var newTable = _tableControl.Value;
            OnProfileChanged(table: newTable);
            UpdateDmxData(table: newTable);
        }

        private void ValueChangedHandler(int e)
        {
            // The first value after construction only seeds _address; later ones raise
            // AddressChanged and rebuild the footprints. _address is updated afterwards, so the
            // Address setter inside UpdateDmxData still compares against the previous value.
            if (_address != -2)
            {
                AddressChanged(e);
                UpdateDmxData(e);
            }
            _address = e;
        }

        /// <summary>
        /// Asks the table combo box which tables fit the current AX, strobe and pixel settings, and
        /// enables the table and search controls from its result.
        /// </summary>
        private void UpdateTableItems()
        {
            var strobe = Strobe;
            var pixels = Pixels;
            // For an AX device with one pixel, the query is made in one-pixel mode and All strobe
            // becomes Single; for example, strobe All with PixelAll and a count-all of 1 is sent
            // as Single with PixelOne. An Empty strobe or pixels skips this.
            if (strobe != DmxStrobe.Empty && pixels != DmxPixels.Empty && AX && _pixelCountAll == 1)
            {
                pixels = DmxPixels.PixelOne;
                strobe = strobe == DmxStrobe.All ? DmxStrobe.Single : strobe;
            }
            var enabled = _tableControl.UpdateData(AX, strobe, pixels);
            _tableControl.IsEnabled = enabled;
            if (_searchControl != null)
            {
                _searchControl.IsEnabled = enabled;
            }
        }

        /// <summary>
        /// Rebuilds the input source choices in display order; wired DMX is added only when xlr is
        /// true and CRMX only when crmx is true, and Empty is shown as "--".
        /// </summary>
        public void UpdateInputSource(bool xlr, bool crmx)
        {
            var data = new Dictionary<int, string>
            {
                {(int) DmxInputSelect.Empty, "--"},
                {(int) DmxInputSelect.Auto, Localization.Current.dmx_settings_input_source_auto},
            };
            if (xlr)
            {
                data.Add((int) DmxInputSelect.WiredDmx, Localization.Current.dmx_settings_input_source_wired_dmx);
            }
            data.Add((int) DmxInputSelect.App, Localization.Current.dmx_settings_input_source_app_control);
            data.Add((int) DmxInputSelect.Standalone, Localization.Current.dmx_settings_input_source_standalone);
            if (crmx)
            {
                data.Add((int) DmxInputSelect.CRMX, Localization.Current.dmx_settings_input_source_crmx);
            }
            data.Add((int) DmxInputSelect.SelmerelDmx, Localization.Current.dmx_settings_input_source_art3_dmx);
            _inputSelectControl.UpdateItems(data);
        }

        /// <summary>
        /// Uses the same keys and conditions as UpdateInputSource but with icon file names, for an
        /// input selector that shows images.
        /// </summary>
        public void UpdateInputSourceIcons(bool xlr, bool crmx)
        {
            var data = new Dictionary<int, string>
            {
                {(int)DmxInputSelect.Empty, "icon_input_undefined.png"},
                {(int)DmxInputSelect.Auto, "icon_input_auto.png"},
            };
            if (xlr)
            {
                data.Add((int)DmxInputSelect.WiredDmx, "icon_input_xlr.png");
            }
            data.Add((int)DmxInputSelect.App, "icon_input_app.png");
            data.Add((int)DmxInputSelect.Standalone, "icon_input_standalone.png");
            if (crmx)
            {
                data.Add((int)DmxInputSelect.CRMX, "icon_input_crmx.png");
            }
            data.Add((int)DmxInputSelect.SelmerelDmx, "icon_input_selmerel_dmx.png");
            _inputSelectControl.UpdateItems(data);
        }

        /// <summary>
        /// Derives the footprint from the current settings. The pixel count comes from the selected
        /// mode (1 for one pixel or Empty), and uniq comes from strobe (1 for Single, the pixel
        /// count for All, 0 otherwise). Example: quarter mode with a quarter count of 4 gives 4 and
        /// 4 with strobe All, or 4 and 1 with strobe Single. The builder's list length becomes the
        /// address step, and the list is raised through FootprintsChanged.
        /// </summary>
        private void OnUpdate()
        {
            // Despite its name, this holds a pixel count, not a DMX address.
            var address = 1;
            if (Pixels == DmxPixels.PixelQuarter)
            {
                address = _pixelCountQuarter;
            }
            else if (Pixels == DmxPixels.PixelHalf)
            {
                address = _pixelCountHalf;
            }
            else if (Pixels == DmxPixels.PixelAll)
            {
                address = _pixelCountAll;
            }
            var uniq = 0;
            if (Strobe == DmxStrobe.Single)
            {
                uniq = 1;
            }
            else if (Strobe == DmxStrobe.All)
            {
                uniq = address;
            }
            var footprints = DmxFootprintBuilder.Build(Address, address, Table, uniq);
            AddressStep = footprints.Count;
            FootprintsChanged(footprints);
        }

        /// <summary>
        /// Applies the given values first, then validates and raises ProfileChanged with the same
        /// arguments; omitted arguments are passed on as ProfileValue.
        /// </summary>
        public void ChangeProfile(DmxPixels pixels = (DmxPixels)ProfileValue, DmxStrobe strobe = (DmxStrobe)ProfileValue, DmxTable table = (DmxTable)ProfileValue)
        {
            UpdateDmxData(pixels: pixels, strobe: strobe, table: table);
            OnProfileChanged(pixels, strobe, table);
        }

        private void OnProfileChanged(DmxPixels pixels = (DmxPixels)ProfileValue, DmxStrobe strobe = (DmxStrobe)ProfileValue, DmxTable table = (DmxTable)ProfileValue)
        {
            // Validation reads the settings already applied to the controls, not these arguments.
            ValidateProfile();
            ProfileChanged?.Invoke(pixels, strobe, table);
        }

        /// <summary>
        /// Shows a localized alert on the current page when GetWarning finds a conflict;
        /// DmxWarning.None leaves the message null and shows nothing.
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
                App.CurrentPage.DisplayAlert(message);
            }
        }

        /// <summary>
        /// Warnings apply only when IsTitan is set and all pixels are selected. With strobe Off,
        /// the wireless table gives warning 2. With any other strobe, including Empty, the 8-bit or
        /// 16-bit color tables give warning 2 and the wireless table gives warning 3.
        /// </summary>
        private DmxWarning GetWarning()
        {
            if (IsTitan && Pixels == DmxPixels.PixelAll)
            {
                switch (Strobe)
                {
                    case DmxStrobe.Off:
                        if (Table == DmxTable.NWireless)
                        {
                            return DmxWarning.TitanWiredDmxAddress_2;
                        }

                        break;
                    default:
                        if (Table == DmxTable.NColor8Bit || Table == DmxTable.NColor16Bit)
                        {
                            return DmxWarning.TitanWiredDmxAddress_2;
                        }
                        if (Table == DmxTable.NWireless)
                        {
                            return DmxWarning.TitanWiredDmx_3;
                        }
                        break;
                }
            }
            return DmxWarning.None;
        }

        /// <summary>
        /// Sentinel for an omitted optional argument; it equals the starting value of _address.
        /// </summary>
        private const int ProfileValue = -2;

        public bool AX
        {
            get => _ax;
            // Shows the dimmer curve controls only for AX, recomputes single-strobe visibility and
            // refreshes the table choices; this runs on every set, even when the value is
            // unchanged.
            set
            {
                _ax = value;
                _dimmer.Item2.IsVisible = _ax;
                _dimmer.Item1.IsVisible = _ax;
                _strobeControl.IsSingleVisible = Pixels == DmxPixels.PixelOne || _ax;
                UpdateTableItems();
            }
        }

        public bool IsTitan { get; set; } = false;

        public enum DmxWarning
        {
            None = 0,
            TitanWiredDmxAddress_2 = 2,
            TitanWiredDmx_3 = 3,
        }

        /// <summary>
        /// Applies only the arguments that differ from ProfileValue.
        /// </summary>
        public void UpdateDmxData(int address = ProfileValue, DmxPixels pixels = (DmxPixels)ProfileValue, DmxStrobe strobe = (DmxStrobe)ProfileValue, DmxTable table = (DmxTable)ProfileValue, int inputSelect = ProfileValue, DmxFailure failure = (DmxFailure)ProfileValue, DmxDimmerCurve dimmer = (DmxDimmerCurve)ProfileValue, DmxAcFailure acFailure = (DmxAcFailure)ProfileValue)
        {
            if (address != ProfileValue)
            {
                Address = address;
            }
            if ((int)pixels != ProfileValue)
            {
                Pixels = pixels;
            }
            if ((int)strobe != ProfileValue)
            {
                Strobe = strobe;
            }
            // Tables are refreshed after pixels and strobe are written and before the table is
            // set, because the offered tables depend on them; the table is applied only if the
            // refresh left the table control enabled.
            if ((int)pixels != ProfileValue || (int)strobe != ProfileValue || (int)table != ProfileValue)
            {
                UpdateTableItems();
            }
            if ((int)table != ProfileValue && _tableControl.IsEnabled)
            {
                Table = table;
            }
            if (inputSelect != ProfileValue)
            {
                InputSelect = inputSelect;
            }
            if ((int)failure != ProfileValue)
            {
                Failure = failure;
            }
            if ((int)dimmer != ProfileValue)
            {
                Dimmer = dimmer;
            }
            if ((int)acFailure != ProfileValue)
            {
                AcFailure = acFailure;
            }
            // Footprints depend only on address, pixels, strobe and table, so input, failure,
            // dimmer and AC failure changes skip OnUpdate.
            if (address != ProfileValue || (int)pixels != ProfileValue || (int)strobe != ProfileValue || (int)table != ProfileValue)
            {
                OnUpdate();
            }
        }

        /// <summary>
        /// Stores the pixel counts and passes them to the pixel control. A count-all of 1 forces
        /// one-pixel mode and removes the pixel controls from the grid; otherwise they are added
        /// back if the label is missing. OnUpdate then recomputes the footprints with the new
        /// counts.
        /// </summary>
        public void SetPixelsCount(int quarter, int half, int all)
        {
            _pixelCountAll = all;
            _pixelCountHalf = half;
            _pixelCountQuarter = quarter;
            _pixels.Item1.SetPixelCounts(quarter, half, all);
            if (_pixelCountAll == 1)
            {
                if (Pixels != DmxPixels.PixelOne)
                {
                    // Setting the control's Pixels from code does not raise its PixelsChanged, so
                    // no ProfileChanged follows from this.
                    Pixels = DmxPixels.PixelOne;
                }
                _elementGrid.RemoveElementControls(_pixels.Item1, _pixels.Item2);
            }
            else if (!_elementGrid.Children.Contains(_pixels.Item2))
            {
                _elementGrid.AddElementControls(_pixels.Item3, _pixels.Item2, _pixels.Item1);
            }
            OnUpdate();
        }

        public void SearchProfile()
        {
            // Opens the profile search page and hands it this controller.
            SelmerelNavigation.PushAsync(new DmxProfileSearchPage(this));
        }
    }
}
