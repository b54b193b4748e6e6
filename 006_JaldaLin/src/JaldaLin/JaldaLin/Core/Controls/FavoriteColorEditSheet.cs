/*
 * Edits a favorite color as a scrollable form with rows for a name, 0–255 R/G/B channels,
 * lightness in percent, a CCT in kelvin with a Duv offset, and buttons for sRGB and CIE entry
 * popups. Each numeric row pairs an entry with a slider and raises ValueChanged when either one is
 * committed. The sheet's handlers then write that value into the selector's SelectedTrueColor,
 * call UpdateColor, and reload the other rows from the updated color. Every write first asks
 * CanUpdateColor and does nothing if it returns false. Save commits pending entry text and stores
 * the name and color through DataService.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class FavoriteColorEditSheet : CustomScrollView, IColorEditorSheet
    {
        /// <summary>
        /// Row positions in the element grid, passed to AddElementControls in the constructor.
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

        private class Label : SelmerelLabel
        {
            public Label(string text = "")
            {
                Text = text;
                TextColor = Color.Silver;
                VerticalOptions = LayoutOptions.Center;
            }
        }

        private class Header : SelmerelLabel
        {
            public Header(string text)
            {
                TextColor = Color.White;
                HorizontalTextAlignment = TextAlignment.Start;
                VerticalTextAlignment = TextAlignment.Center;
                Text = text;
            }
        }

        /// <summary>
        /// A three-column row with 2:1:5 star widths: a control on the left, a short silver text
        /// label in the middle, and a wider control on the right. The protected constructor lets
        /// subclasses create their controls first and then call Init.
        /// </summary>
        private class Pair : Grid
        {
            public Pair(View left, string text, View right)
            {
                Init(left, text, right);
            }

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

                Children.Add(left);
                Children.Add(new Label(text), 1, 0);
                Children.Add(right, 2, 0);
            }
        }
        
        private class DoublePair : Pair
        {
            private class Entry : SelmerelDoubleEntry
            {
                public Entry(double min, double max) : base(min, max, min, min)
                {
                }

                /// <summary>
                /// The entry shows two decimals, so 0.4567 is displayed as 0.46.
                /// </summary>
                protected override string FormatValue(double value)
                {
                    return string.Format("{0:0.00}", value);
                }
            }

            private readonly Entry _entry;
            private readonly CustomSlider _slider;
            
            public event Action ValueChanged;

            public double Value
            {
                get => _entry.Value;
                // Setting Value from code updates both the entry and the slider, so the two
                // controls show the same number.
                set
                {
                    _entry.Value = value;
                    _slider.Value = value;
                }
            }
        
            public DoublePair(string text, double min, double max)
            {
                _entry = new Entry(min, max);
                _slider = new CustomSlider {VerticalOptions = LayoutOptions.CenterAndExpand, Minimum = min, Maximum = max};
                _entry.Unfocused += EntryUnfocusedHandler;
                _slider.ValueChanged += SliderValueChangedHandler;
                
                Init(_entry, text, _slider);
            }
            
            /// <summary>
            /// Typed values are committed on focus loss: the slider follows the entry, then
            /// listeners are notified.
            /// </summary>
            private void EntryUnfocusedHandler(object sender, FocusEventArgs e)
            {
                _slider.Value = _entry.Value;
                OnValueChanged();
            }

            /// <summary>
            /// A slider move writes through Value, which copies the number into the entry, before
            /// notifying.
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
        }
        
        private class IntegerPair : Pair
        {
            private readonly SelmerelIntegerEntry _entry;
            private readonly CustomSlider _slider;
            
            public event Action ValueChanged;

            public int Value
            {
                get => _entry.Value;
                set
                {
                    _entry.Value = value;
                    _slider.Value = value;
                }
            }
        
            public IntegerPair(string text, int min, int max)
            {
                _entry = new SelmerelIntegerEntry(min, max, min, min);
                _slider = new CustomSlider {VerticalOptions = LayoutOptions.CenterAndExpand, Minimum = min, Maximum = max};
                _entry.Unfocused += EntryUnfocusedHandler;
                _slider.ValueChanged += SliderValueChangedHandler;
                
                Init(_entry, text, _slider);
            }
            
            private void EntryUnfocusedHandler(object sender, FocusEventArgs e)
            {
                _slider.Value = _entry.Value;
                OnValueChanged();
            }

            private void SliderValueChangedHandler(object sender, double e)
            {
                // The slider's double is truncated, so 127.9 becomes 127.
                Value = (int) e;
                OnValueChanged();
            }

            private void OnValueChanged()
            {
                ValueChanged?.Invoke();
            }
        }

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
        /// Read through the selector on every use, so each access calls GetRGB on the currently
        /// selected color.
        /// </summary>
        private float[] RGB => _colorSelector.SelectedTrueColor.GetRGB();

        public FavoriteColorEditSheet(IColorSelector colorSelector)
        {
            _colorSelector = colorSelector;
            
            _elementGrid = new ElementGrid(100)
            {
                BackgroundColor = App.Colors.DarkGrayColor,
                Padding = new Thickness(4, 0, 4, 0)
            };
            _name = new SelmerelEntry()
            {
                SelectAllOnFocus = true
            };
            _red = new IntegerPair("R", 0, 255);
            // The channel index 0, 1 or 2 tells SaveRGB which component changed.
            _red.ValueChanged += () => { SaveRGB(0, _red.Value); };
            _green = new IntegerPair("G", 0, 255);
            _green.ValueChanged += () => { SaveRGB(1, _green.Value); };
            _blue = new IntegerPair("B", 0, 255);
            _blue.ValueChanged += () => { SaveRGB(2, _blue.Value); };            
            _lightness = new IntegerPair("%", 0, 100);
            _lightness.ValueChanged += LightnessValueChangedHandler;
            // 1667 to 25000 K is also the clamp range used by LoadCct.
            _cct = new IntegerPair("K", 1667, 25000);
            _cct.ValueChanged += CctValueChangedHandler;
            _duv = new DoublePair(Localization.Current.dmx_channel_green, -1 , 1);
            _duv.ValueChanged += DuvValueChangedHandler;
            var srgbButton = new TextButton {Text = Localization.Current.color_srgb};
            var cieButton = new TextButton {Text = Localization.Current.color_cie};

            _elementGrid.AddElementControls(ElementIndex.Name,
                new Pair(new Label(Localization.Current.general_name), "", _name)
            );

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
            _elementGrid.AddElementControls(ElementIndex.CieButton, cieButton);

            srgbButton.Clicked += ShowSRGBPopup;
            cieButton.Clicked += ShowCIEPopup;
            
            Content = _elementGrid;

            // Fields are filled only after every row exists, since LoadValues writes into all of
            // them.
            LoadValues();
        }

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
            // Components are scaled from 0..1 to 0..255 and rounded to even on ties: 0.5 gives
            // 127.5, which rounds to 128.
            var rf = (byte)Math.Round(RGB[0] * 255);
            var gf = (byte)Math.Round(RGB[1] * 255);
            var bf = (byte)Math.Round(RGB[2] * 255);

            _red.Value = rf;
            _green.Value = gf;
            _blue.Value = bf;
        }

        private void LoadLightness()
        {
            // Lightness in 0..1 becomes a whole percent, so 0.456 becomes 46.
            var newLightness = (int)Math.Round(_colorSelector.SelectedTrueColor.GetLightness() * 100);
            _lightness.Value = newLightness;
        }

        private void LoadCct()
        {
            var cct = (int)Math.Round(_colorSelector.SelectedTrueColor.GetCCT());
            // Clamped to the row's range, so a computed 1200 K is shown as 1667.
            cct = Math.Min(Math.Max(cct, 1667), 25000);
            _cct.Value = cct;
        }

        private void LoadDuv()
        {
            var duv = _colorSelector.SelectedTrueColor.GetDuv();
            // Duv is likewise held to -1..1 to fit its row.
            duv = Math.Min(Math.Max(duv, -1), 1);
            _duv.Value = duv;
        }

        private void SaveRGB(int indexColor, int newValue)
        {
            if (!_colorSelector.CanUpdateColor())
            {
                return;
            }

            // The edited channel is scaled back to 0..1 (200 becomes about 0.784) before SetRGB.
            // Afterwards the other rows are reloaded but the RGB rows are not, so the channel
            // being edited is not rewritten.
            RGB[indexColor] = newValue / 255.0f;
            _colorSelector.SelectedTrueColor.SetRGB(RGB, true);
            _colorSelector.UpdateColor();
            LoadLightness();
            LoadCct();
            LoadDuv();
        }

        private void LightnessValueChangedHandler()
        {
            if (!_colorSelector.CanUpdateColor())
            {
                return;
            }

            // The percent becomes 0..1 (75 becomes 0.75); RGB, CCT and Duv are then refreshed from
            // the changed color.
            var lightness = _lightness.Value / 100.0f;

            _colorSelector.SelectedTrueColor.SetLightness(lightness);
            _colorSelector.UpdateColor();
            LoadRGB();
            LoadCct();
            LoadDuv();
        }

        private void CctValueChangedHandler()
        {
            if (!_colorSelector.CanUpdateColor())
            {
                return;
            }

            var cct = _cct.Value;
            var lightness = _colorSelector.SelectedTrueColor.GetLightness();
            // The new CCT is applied with 0 passed as the Duv and the current lightness kept; the
            // RGB and Duv rows are then reloaded to match.
            _colorSelector.SelectedTrueColor.SetCCT(cct, 0, lightness);
            _colorSelector.UpdateColor();
            LoadRGB();
            LoadDuv();
        }

        private void DuvValueChangedHandler()
        {
            if (!_colorSelector.CanUpdateColor())
            {
                return;
            }
        
            // A Duv change keeps the color's current CCT and lightness; only the RGB rows are
            // reloaded afterwards.
            var lightness = _colorSelector.SelectedTrueColor.GetLightness();
            var cct = _colorSelector.SelectedTrueColor.GetCCT();
            var duv = (float) _duv.Value;

            _colorSelector.SelectedTrueColor.SetCCT(cct, duv, lightness);
            _colorSelector.UpdateColor();   
            LoadRGB();
        }

        private async void ShowSRGBPopup(object sender, EventArgs args)
        {
            var popup = new ColorSRGBValueEntryPopup();

            var popupResult = await popup.Show(App.CurrentPage);

            // Only an OK result applies the popup's values; any other result leaves the color
            // untouched.
            if (popupResult != PopupResult.OK)
            {
                return;
            }

            var r = popup.R;
            var g = popup.G;
            var b = popup.B;

            SetSRGBForTrueColor(r, g, b);
        }

        private async void ShowCIEPopup(object sender, EventArgs args)
        {
            var popup = new ColorCieEntryPopup();
            var popupResult = await popup.Show(App.CurrentPage);

            if (popupResult != PopupResult.OK)
            {
                return;
            }

            var x = popup.XValue;
            var y = popup.YValue;

            // Errors from applying the CIE coordinates, including any from UpdateColor and the
            // reload, are shown as an alert instead of escaping the async void handler.
            try
            {
                SetCIEForTrueColor(x, y);
            }
            catch (Exception ex)
            {
                App.CurrentPage.DisplayAlert(ex.Message);
            }
        }

        private void SetSRGBForTrueColor(byte r, byte g, byte b)
        {
            if (!_colorSelector.CanUpdateColor())
            {
                return;
            }

            // sRGB bytes are scaled to 0..1 (255 becomes 1.0) before SetSRGB; LoadValues then
            // refreshes every row, including the name entry.
            _colorSelector.SelectedTrueColor.SetSRGB(new[] { r / 255.0f, g / 255.0f, b / 255.0f });
            _colorSelector.UpdateColor();
            LoadValues();
        }

        private void SetCIEForTrueColor(float x, float y)
        {
            if (!_colorSelector.CanUpdateColor())
            {
                return;
            }

            // The chromaticity x, y is set with 1.0 as the third argument, then all rows are
            // reloaded.
            _colorSelector.SelectedTrueColor.SetCIE(x, y, 1.0f);
            _colorSelector.UpdateColor();
            LoadValues();
        }

        public void Save()
        {
            // Entries among the grid's children are unfocused first, so any Unfocused handler can
            // commit typed text before the name and color are stored.
            foreach (var element in _elementGrid.Children)
            {
                if (element is SelmerelEntry entry)
                {
                    entry.Unfocus();
                }
            }

            DataService.Instance.UpdateFavoriteColor(_colorSelector.SelectedColor, _name.Text, _colorSelector.SelectedTrueColor);
        }

        public void EndEditing()
        {
            // Applies EndEditing to the same entries that Save unfocuses.
            foreach (var element in _elementGrid.Children)
            {
                if (element is SelmerelEntry entry)
                {
                    entry.EndEditing();
                }
            }
        }
    }
}
