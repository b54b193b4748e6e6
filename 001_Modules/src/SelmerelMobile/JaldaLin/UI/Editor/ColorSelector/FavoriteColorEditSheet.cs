/*
 * Edits a favorite color through several linked views of the selector's shared TrueColor: 0–255
 * RGB channels, a lightness percentage, a CCT in kelvin with a Duv offset, and popups for sRGB and
 * CIE x/y input. Each row is an entry-plus-slider pair placed in an ElementGrid at a fixed
 * ElementIndex. A change in one row writes into the TrueColor, calls the selector's UpdateColor,
 * then reloads the other rows from the updated color, so the rows stay consistent without doing
 * any color math themselves. Save persists the name and color through DataService, while
 * EndEditing only closes open entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class FavoriteColorEditSheet : CustomScrollView, IColorEditorSheet
    {
        private readonly IColorSelector _colorSelector;
        private readonly ElementGrid _elementGrid;

        private readonly SelmerelEntry _name;
        private readonly IntegerPair _red;
        private readonly IntegerPair _green;
        private readonly IntegerPair _blue;
        private readonly IntegerPair _lightness;
        private readonly IntegerPair _cct;
        private readonly DoublePair _duv;

        /// <summary>
        /// Read fresh from the shared color on every access, so each RGB[...] below calls GetRGB
        /// again.
        /// </summary>
        private float[] RGB => _colorSelector.SelectedTrueColor.GetRGB();

        public FavoriteColorEditSheet(IColorSelector colorSelector)
        {
            _colorSelector = colorSelector;

            _elementGrid = new ElementGrid(100, 2, 5)
            {
                BackgroundColor = SelmerelColors.DarkGrayColor,
                Padding = new Thickness(4, 0, 4, SelmerelSizes.StandardHeight + SelmerelSizes.Spacing),
            };

            _name = new SelmerelEntry { SelectAllOnFocus = true };
            // Ranges match the conversions below: channels 0–255, lightness 0–100 percent, CCT
            // 1750–20000 K (LoadCct clamps to these bounds), and Duv -1 to 1.
            _red = new IntegerPair("R", 0, 255);
            _green = new IntegerPair("G", 0, 255);
            _blue = new IntegerPair("B", 0, 255);
            _lightness = new IntegerPair("%", 0, 100);
            _cct = new IntegerPair("K", 1750, 20000);
            _duv = new DoublePair(Localization.Current.dmx_channel_green, -1, 1);

            var srgbButton = new TextButton { Text = Localization.Current.color_srgb };
            var ciButton = new TextButton { Text = Localization.Current.color_cie };

            // Each lambda passes its channel index, 0 for red, 1 for green and 2 for blue, so one
            // SaveRGB serves all three.
            _red.ValueChanged += () => SaveRGB(0, _red.Value);
            _green.ValueChanged += () => SaveRGB(1, _green.Value);
            _blue.ValueChanged += () => SaveRGB(2, _blue.Value);

            _lightness.ValueChanged += LightnessValueChangedHandler;
            _cct.ValueChanged += CctValueChangedHandler;
            _duv.ValueChanged += DuvValueChangedHandler;

            // ElementIndex constants give each control its place; the name row reuses Pair with an
            // empty middle label.
            _elementGrid.AddElementControls(ElementIndex.Name, new Pair(new FavoriteColorLabel(Localization.Current.general_name), "", _name));

            _elementGrid.AddElementControls(ElementIndex.SelmerelRgbHeader, new Header(Localization.Current.color_selmerel_rgb));
            _elementGrid.AddElementControls(ElementIndex.Red, _red);
            _elementGrid.AddElementControls(ElementIndex.Green, _green);
            _elementGrid.AddElementControls(ElementIndex.Blue, _blue);

            _elementGrid.AddElementControls(ElementIndex.LightnessHeader, new Header(Localization.Current.color_lightness));
            _elementGrid.AddElementControls(ElementIndex.Lightness, _lightness);

            _elementGrid.AddElementControls(ElementIndex.CctHeader, new Header(Localization.Current.dmx_channel_cct));
            _elementGrid.AddElementControls(ElementIndex.Cct, _cct);

            _elementGrid.AddElementControls(ElementIndex.Duv, _duv);

            _elementGrid.AddElementControls(ElementIndex.SrgbButton, srgbButton);
            _elementGrid.AddElementControls(ElementIndex.CieButton, ciButton);
            
            srgbButton.Clicked += ShowSRGBPopup;
            ciButton.Clicked += ShowCIEPopup;

            Content = _elementGrid;
            LoadValues();
        }

        /// <summary>
        /// Refreshes every row, including the name, from the selector; used at construction and
        /// after sRGB or CIE input replaces the whole color.
        /// </summary>
        private void LoadValues()
        {
            _name.Text = _colorSelector.SelectedColor.Name;
            LoadRGB();
            LoadLightness();
            LoadCct();
            LoadDuv();
        }

        private void LoadRGB()
        {
            // Fractions become bytes with Math.Round's default banker's rounding: 0.5 * 255 =
            // 127.5 rounds to 128, and 0.2 * 255 gives 51.
            var r = (byte) Math.Round(RGB[0] * 255);
            var g = (byte) Math.Round(RGB[1] * 255);
            var b = (byte) Math.Round(RGB[2] * 255);

            _red.Value = r;
            _green.Value = g;
            _blue.Value = b;
        }

        private void LoadLightness()
        {
            // The lightness fraction becomes a whole percent, so 0.456 gives 46.
            var lightness = (int) Math.Round(_colorSelector.SelectedTrueColor.GetLightness() * 100);
            _lightness.Value = lightness;
        }

        private void LoadCct()
        {
            var cct = (int) Math.Round(_colorSelector.SelectedTrueColor.GetCCT());
            // Clamped to the pair's own Minimum and Maximum so the slider can show it; a computed
            // 25000 K loads as 20000.
            cct = Math.Min(Math.Max(cct, _cct.Minimum), _cct.Maximum);

            _cct.Value = cct;
        }

        private void LoadDuv()
        {
            var duv = _colorSelector.SelectedTrueColor.GetDuv();
            // Clamped to the -1 to 1 range of the Duv pair, so -1.4 loads as -1.
            duv = Math.Min(Math.Max(duv, -1f), 1f);
            _duv.Value = duv;
        }

        /// <summary>
        /// Writes one channel as a fraction (128 becomes 0.502), stores RGB back into the color,
        /// then reloads only the rows derived from it; the RGB rows keep what the user set.
        /// </summary>
        private void SaveRGB(int indexColor, int newValue)
        {
            if (!_colorSelector.CanUpdateColor()) return;

            RGB[indexColor] = newValue / 255f;

            _colorSelector.SelectedTrueColor.SetRGB(RGB, true);
            _colorSelector.UpdateColor();

            LoadLightness();
            LoadCct();
            LoadDuv();
        }

        private void LightnessValueChangedHandler()
        {
            // When the selector blocks updates, the edit stays in the control only and the color
            // is not touched.
            if (!_colorSelector.CanUpdateColor()) return;

            var lightness = _lightness.Value / 100f;

            // Lightness is applied as a 0–1 value; RGB, CCT and Duv are reloaded afterwards
            // because all three follow from it.
            _colorSelector.SelectedTrueColor.SetLightness(lightness);
            _colorSelector.UpdateColor();

            LoadRGB();
            LoadCct();
            LoadDuv();
        }

        private void CctValueChangedHandler()
        {
            if (!_colorSelector.CanUpdateColor()) return;

            var cct = _cct.Value;
            // The current lightness is kept while the new CCT is set with a Duv of 0, so moving
            // the CCT resets the Duv row, which LoadDuv then shows. Lightness is not reloaded.
            var lightness = _colorSelector.SelectedTrueColor.GetLightness();

            _colorSelector.SelectedTrueColor.SetCCT(cct, 0, lightness);
            _colorSelector.UpdateColor();

            LoadRGB();
            LoadDuv();
        }

        private void DuvValueChangedHandler()
        {
            if (!_colorSelector.CanUpdateColor()) return;

            // CCT and lightness are read back from the color so that only the Duv changes; only
            // RGB is reloaded afterwards.
            var lightness = _colorSelector.SelectedTrueColor.GetLightness();
            var cct = _colorSelector.SelectedTrueColor.GetCCT();
            var duv = (float) _duv.Value;

            _colorSelector.SelectedTrueColor.SetCCT(cct, duv, lightness);
            _colorSelector.UpdateColor();

            LoadRGB();
        }

        /// <summary>
        /// Opens the sRGB entry popup; on OK its three bytes replace the color, and on cancel
        /// nothing changes.
        /// </summary>
        private async void ShowSRGBPopup(object sender, EventArgs args)
        {
            var popup = new ColorSRGBValueEntryPopup();

            var result = await SelmerelNavigation.Current.ShowPopup(popup);

            if (result != PopupResult.OK) return;

            var r = popup.R;
            var g = popup.G;
            var b = popup.B;

            SetSRGBForTrueColor(r, g, b);
        }

        private async void ShowCIEPopup(object sender, EventArgs args)
        {
            var popup = new ColorCieEntryPopup();

            var result = await SelmerelNavigation.Current.ShowPopup(popup);

            if (result != PopupResult.OK) return;

            var x = popup.XValue;
            var y = popup.YValue;

            // An exception raised while applying the x/y pair is shown to the user as an alert
            // with its message, instead of leaving the async void handler.
            try
            {
                SetCIEForTrueColor(x, y);
            }
            catch (Exception e)
            {
                SelmerelNavigation.Current.DisplayAlert(e.Message);
            }
        }

        private void SetSRGBForTrueColor(byte r, byte g, byte b)
        {
            if (!_colorSelector.CanUpdateColor()) return;

            // Bytes become 0–1 fractions for SetSRGB (255 gives 1.0); a full reload follows
            // because every row may change.
            _colorSelector.SelectedTrueColor.SetSRGB(new[] { r / 255f, g / 255f, b / 255f });
            _colorSelector.UpdateColor();

            LoadValues();
        }

        private void SetCIEForTrueColor(float x, float y)
        {
            if (!_colorSelector.CanUpdateColor()) return;

            _colorSelector.SelectedTrueColor.SetCIE(x, y);
            _colorSelector.UpdateColor();

            LoadValues();
        }

        /// <summary>
        /// Unfocuses any SelmerelEntry that is a direct child of the grid, then persists the name
        /// text with the current color.
        /// </summary>
        public void Save()
        {
            foreach (var element in _elementGrid.Children.Cast<View>())
                if (element is SelmerelEntry entry)
                    entry.Unfocus();

            DataService.Instance.UpdateFavoriteColor(_colorSelector.SelectedColor, _name.Text, _colorSelector.SelectedTrueColor);
        }
        
        /// <summary>
        /// Ends editing on any SelmerelEntry that is a direct child of the grid; nothing is saved.
        /// </summary>
        public void EndEditing()
        {
            foreach (var element in _elementGrid.Children.Cast<View>())
                if (element is SelmerelEntry entry)
                    entry.EndEditing();
        }

        private class FavoriteColorLabel: SelmerelLabel
        {
            public FavoriteColorLabel(string text = "")
            {
                Text = text;
                VerticalOptions = LayoutOptions.Center;
            }
        }

        private class Header : SelmerelLabel
        {
            public Header(string text)
            {
                HorizontalTextAlignment = TextAlignment.Start;
                VerticalTextAlignment = TextAlignment.Center;
                Text = text;
            }
        }

        /// <summary>
        /// A three-column row with star widths 2:1:5; at 400 units wide the columns get 100, 50 and
        /// 250.
        /// </summary>
        private class Pair : Grid
        {
            public Pair(View left, string text, View right)
            {
                Init(left, text, right);
            }

            /// <summary>
            /// Lets subclasses create their controls first and then call Init with them.
            /// </summary>
            protected Pair()
            {
            }

            protected void Init(View left, string text, View right)
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(2, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(5, GridUnitType.Star)}
                };

                Children.Add(left, 0, 0);
                Children.Add(new FavoriteColorLabel(text), 1, 0);
                Children.Add(right, 2, 0);
            }
        }

        /// <summary>
        /// An entry and a slider kept in step for a double value; Value is read from the entry and
        /// written to both.
        /// </summary>
        private class DoublePair : Pair
        {
            private readonly Entry _entry;
            private readonly CustomSlider _slider;

            public event Action ValueChanged;

            public double Value
            {
                get => _entry.Value;
                set
                {
                    _entry.Value = value;
                    _slider.Value = value;
                }
            }

            public DoublePair(string text, double min, double max)
            {
                _entry = new Entry(min, max);
                _slider = new CustomSlider
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Minimum = min,
                    Maximum = max
                };

                _entry.Unfocused += EntryUnfocusedHandler;
                _slider.ValueChanged += SliderValueChangedHandler;

                Init(_entry, text, _slider);
            }

            /// <summary>
            /// Typed values are committed only when the entry loses focus: the slider follows
            /// first, then listeners are notified.
            /// </summary>
            private void EntryUnfocusedHandler(object sender, FocusEventArgs e)
            {
                _slider.Value = _entry.Value;
                OnValueChanged();
            }

            /// <summary>
            /// A slider change updates both controls through Value and notifies listeners on every
            /// change.
            /// </summary>
            private void SliderValueChangedHandler(object sender, double e)
            {
                Value = e;
                OnValueChanged();
            }

            private void OnValueChanged()
            {
                ValueChanged?.Invoke();
            }

            private class Entry: SelmerelDoubleEntry {
                public Entry(double min, double max) : base(min, max, min, min)
                {
                }

                /// <summary>
                /// Shows two decimals, so 0.1234 reads as 0.12.
                /// </summary>
                protected override string FormatValue(double value)
                {
                    return $"{value:0.00}";
                }
            }
        }

        /// <summary>
        /// Integer form of the entry-slider pair; Minimum and Maximum are public so LoadCct can
        /// clamp to them.
        /// </summary>
        private class IntegerPair : Pair
        {
            private readonly SelmerelIntegerEntry _entry;
            private readonly CustomSlider _slider;

            public readonly int Minimum;
            public readonly int Maximum;

            public event Action ValueChanged;

            public int Value
            {
                // An empty entry reads as 0.
                get => _entry.Value.GetValueOrDefault();
                set
                {
                    _entry.Value = value;
                    _slider.Value = value;
                }
            }

            public IntegerPair(string text, int min, int max)
            {
                _entry = new SelmerelIntegerEntry(min, max, min, min);
                Minimum = min;
                Maximum = max;
                _slider = new CustomSlider
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Minimum = min,
                    Maximum = max
                };

                _entry.Unfocused += EntryUnfocusedHandler;
                _slider.ValueChanged += SliderValueChangedHandler;

                Init(_entry, text, _slider);
            }

            private void EntryUnfocusedHandler(object sender, FocusEventArgs e)
            {
                // An empty entry leaves the slider and the listeners untouched.
                if (!_entry.Value.HasValue) return;
                _slider.Value = _entry.Value.Value;
                OnValueChanged();
            }

            private void SliderValueChangedHandler(object sender, double e)
            {
                // Slider values are truncated, so 12.9 becomes 12 in both controls.
                Value = (int) e;
                OnValueChanged();
            }

            private void OnValueChanged()
            {
                ValueChanged?.Invoke();
            }
        }

        /// <summary>
        /// Positions passed to AddElementControls, numbered from the name row through the CIE
        /// button in the order the controls are added.
        /// </summary>
        private static class ElementIndex
        {
            public const int Name = 0;
            public const int SelmerelRgbHeader = 1;
            public const int Red = 2;
            public const int Green = 3;
            public const int Blue = 4;
            public const int LightnessHeader = 5;
            public const int Lightness = 6;
            public const int CctHeader = 7;
            public const int Cct = 8;
            public const int Duv = 9;
            public const int SrgbButton = 10;
            public const int CieButton = 11;
        }
    }
}
