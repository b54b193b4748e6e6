/*
 * Shows five labelled sliders (CCT, green, hue, saturation and dimming) that edit the HSI values
 * of the color selector's selected TrueColor. Any slider change, or a value typed into the popup
 * opened by double-tapping a slider, refreshes the labels and then UpdateColor, which writes the
 * values back through SetHSI and tells the selector to update. LoadColor goes the other way,
 * copying a TrueColor into the sliders. While it runs, the _initialization flag stops those
 * assignments from being written back.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class ColorHSISheet : CustomScrollView, IColorSelectorSheet
    {
        /// <summary>
        /// The slider covers 2000–10000 K, but the double-tap popup accepts 1750–20000 K.
        /// </summary>
        private const int MAX_CCT_SLIDER_VALUE = 10_000;
        private const int MIN_CCT_SLIDER_VALUE = 2_000;
        private const int MAX_CCT_VALUE = 20_000;
        private const int MIN_CCT_VALUE = 1750;
        /// <summary>
        /// Green runs from -100 to 100 on the slider and is divided by 100 before it reaches
        /// SetHSI, so it ends up between -1 and 1.
        /// </summary>
        private const int MAX_GREEN_VALUE = 100;
        private const int MIN_GREEN_VALUE = -100;
        private const int MAX_HUE_VALUE = 360;
        private const int MIN_HUE_VALUE = 0;
        /// <summary>
        /// True only while LoadColor is assigning slider values; UpdateColor then skips writing
        /// back to the selected color.
        /// </summary>
        private bool _initialization;
        private readonly IColorSelector _colorSelector;
        private readonly StackLayout _stackLayout;
        private Label _cctLabel;
        private CustomSlider _cctSlider;
        private Label _greenLabel;
        private CustomSlider _greenSlider;
        private Label _hueLabel;
        private HueSlider _hueSlider;
        private Label _saturationLabel;
        private GradientSlider _saturationSlider;
        private Label _brightnessLabel;
        private GradientSlider _brightnessSlider;

        /// <summary>
        /// The build calls run before LoadColor because LoadColor assigns values to every slider.
        /// Their order also sets the layout, since each call adds its label and then its slider,
        /// top to bottom.
        /// </summary>
        public ColorHSISheet(IColorSelector colorSelector)
        {
            _colorSelector = colorSelector;
            _stackLayout = new StackLayout { Padding = new Thickness(8, 8, 8, 8) };

            BuildCctSlider();
            BuildGreenSlider();
            BuildHueSlider();
            BuildSaturationSlider();
            BuildBrightnessSlider();

            LoadColor(colorSelector.SelectedTrueColor);

            Content = _stackLayout;
        }

        private void BuildCctSlider()
        {
            _cctSlider = new CustomSlider() { Maximum = MAX_CCT_SLIDER_VALUE, Minimum = MIN_CCT_SLIDER_VALUE };
            _cctLabel = new SelmerelLabel() { TextColor = Color.White };
            _cctSlider.DoubleTapped += CctSliderDoubleTappedHandler;
            _cctSlider.ValueChanged += OnValueChanged;

            _stackLayout.Children.Add(_cctLabel);
            _stackLayout.Children.Add(_cctSlider);
        }

        private void BuildGreenSlider()
        {
            // Same range as MIN_GREEN_VALUE and MAX_GREEN_VALUE, written as literals.
            _greenSlider = new CustomSlider() { Maximum = 100, Minimum = -100 };
            _greenLabel = new SelmerelLabel() { TextColor = Color.White };
            _greenSlider.DoubleTapped += GreenSliderDoubleTapped;
            _greenSlider.ValueChanged += OnValueChanged;

            _stackLayout.Children.Add(_greenLabel);
            _stackLayout.Children.Add(_greenSlider);
        }

        private void BuildHueSlider()
        {
            _hueSlider = new HueSlider();
            _hueLabel = new SelmerelLabel() { TextColor = Color.White };
            _hueSlider.Slider.DoubleTapped += HueSliderDoubleTapped;
            _hueSlider.Slider.ValueChanged += OnValueChanged;

            _stackLayout.Children.Add(_hueLabel);
            _stackLayout.Children.Add(_hueSlider);
        }

        private void BuildSaturationSlider()
        {
            // The saturation slider shows a percentage (Maximum 100), which UpdateColor turns into
            // a 0–1 fraction.
            _saturationSlider = new GradientSlider("saturation_slider_background.png") { Maximum = 100 };
            _saturationLabel = new SelmerelLabel() { TextColor = Color.White };
            _saturationSlider.DoubleTapped += SaturationSliderDoubleTapped;
            _saturationSlider.ValueChanged += OnValueChanged;

            _stackLayout.Children.Add(_saturationLabel);
            _stackLayout.Children.Add(_saturationSlider);
        }

        private void BuildBrightnessSlider()
        {
            _brightnessSlider = new GradientSlider("dimming_slider_background.png") { Maximum = 100 };
            _brightnessLabel = new SelmerelLabel() { TextColor = Color.White };
            _brightnessSlider.DoubleTapped += BrightnessSliderDoubleTapped;
            _brightnessSlider.ValueChanged += OnValueChanged;

            _stackLayout.Children.Add(_brightnessLabel);
            _stackLayout.Children.Add(_brightnessSlider);
        }

        /// <summary>
        /// The ":0" format rounds each value for display, so a CCT of 5499.6 is shown as "CCT: 5500
        /// K".
        /// </summary>
        private void UpdateSliderLabels()
        {
            _cctLabel.Text = $"CCT: {_cctSlider.Value:0} K";
            _greenLabel.Text = $"{Localization.Current.editor_hsi_green}: {_greenSlider.Value:0}";
            _hueLabel.Text = $"{Localization.Current.editor_hsi_hue}: {_hueSlider.Slider.Value:0}";
            _saturationLabel.Text = $"{Localization.Current.editor_hsi_saturation}: {_saturationSlider.Value:0}";
            _brightnessLabel.Text = $"{Localization.Current.editor_hsi_dimming}: {_brightnessSlider.Value:0}";
        }

        /// <summary>
        /// All five sliders share this handler, so any one change resends the full set of HSI
        /// values, not just the one that moved.
        /// </summary>
        private void OnValueChanged(object sender, double newValue)
        {
            UpdateSliderLabels();
            UpdateColor();
        }

        private void UpdateColor()
        {
            // When the selector refuses an update, this returns before the picker colors below are
            // refreshed, too.
            if (!_colorSelector.CanUpdateColor()) return;

            var cct = (float)_cctSlider.Value;
            // Slider percentages become fractions here: green -50 gives -0.5 and saturation 80
            // gives 0.8. Hue is truncated to a whole degree.
            var ugd = (float)_greenSlider.Value / 100f;
            var hue = (int)_hueSlider.Slider.Value;
            var sat = (float)_saturationSlider.Value / 100f;
            var dim = (float)_brightnessSlider.Value / 100f;

            //Flag to prevent re-initializing color
            if (!_initialization)
            {
                _colorSelector.SelectedTrueColor.SetHSI(cct, ugd, hue, sat, dim, true);
                _colorSelector.UpdateColor();
            }

            // Builds the fully saturated, mid-lightness color for the current hue to tint the
            // slider pickers. For example, hue 120 gives 120/360 ≈ 0.333, which is pure green.
            var pickerColor = Color.FromHsla(hue / 360f, 1, 0.5, 1);

            _hueSlider.Slider.UpdateMainColor(pickerColor);
            _brightnessSlider.UpdateMainColor(pickerColor);
            _saturationSlider.UpdateMainColor(pickerColor);
        }

        /// <summary>
        /// Copies a TrueColor into the sliders without writing it back, then re-tints the pickers
        /// and refreshes the labels. A null color returns before anything changes.
        /// </summary>
        private void LoadColor(TrueColor color)
        {
            if (color == null) return;

            _initialization = true;

            if (color.HSI_IsValid)
            {
                // The stored fractions are multiplied by 100 and truncated, so a brightness of
                // 0.456 becomes 45.
                _brightnessSlider.Value = (int)(color.HSI_Brightness * 100);
                _greenSlider.Value = (int)(color.HSI_Green * 100);
                _saturationSlider.Value = (int)(color.HSI_Saturation * 100);
                _cctSlider.Value = (int)color.HSI_CCT;
                _hueSlider.Slider.Value = color.HSI_HUE;
            }
            else
            {
                // When the color has no valid HSI data, only hue and brightness come from its HSV
                // form (hsv[2] of 0.8 gives dimming 80). Saturation and green are reset to 0 and
                // CCT to 5500 K.
                var hsv = color.GetHSV();

                _hueSlider.Slider.Value = (int)hsv[0];
                _saturationSlider.Value = 0;
                _brightnessSlider.Value = (int)(hsv[2] * 100);
                _greenSlider.Value = 0;
                _cctSlider.Value = 5500;
            }

            var pickerColor = Color.FromHsla((int)_hueSlider.Slider.Value / 360f, 1, 0.5, 1);
            
            _hueSlider.Slider.UpdateMainColor(pickerColor);
            _brightnessSlider.UpdateMainColor(pickerColor);
            _saturationSlider.UpdateMainColor(pickerColor);

            // Cleared before the labels are refreshed, so later slider changes write to the
            // selected color again.
            _initialization = false;

            UpdateSliderLabels();
        }
        
        /// <summary>
        /// Opens a popup preloaded with the rounded slider value. Cancelling leaves everything as
        /// it was, while OK sets the slider and then refreshes the labels and the color explicitly.
        /// The other four double-tap handlers follow the same pattern with their own ranges.
        /// </summary>
        private async void CctSliderDoubleTappedHandler()
        {
            int current = (int)System.Math.Round(_cctSlider.Value);
            string message = $"{MIN_CCT_VALUE} K ... {MAX_CCT_VALUE} K";
            var popup = new IntegerValueEntryPopup(current, MIN_CCT_VALUE, MAX_CCT_VALUE) { Title = "CCT", Message = message };

            // Execution resumes here only after the popup closes, and any result other than OK
            // ends the handler.
            if (await popup.Show(App.CurrentPage) != PopupResult.OK) return;

            _cctSlider.Value = popup.Result;
            
            UpdateSliderLabels();
            UpdateColor();
        }
        private async void GreenSliderDoubleTapped()
        {
            int current = (int)System.Math.Round(_greenSlider.Value);
            var popup = new IntegerValueEntryPopup(current, MIN_GREEN_VALUE, MAX_GREEN_VALUE) { Title = Localization.Current.editor_hsi_green };

            if (await popup.Show(App.CurrentPage) != PopupResult.OK) return;

            _greenSlider.Value = popup.Result;
            
            UpdateSliderLabels();
            UpdateColor();
        }
        private async void HueSliderDoubleTapped()
        {
            int current = (int)System.Math.Round(_hueSlider.Slider.Value);
            var popup = new IntegerValueEntryPopup(current, MIN_HUE_VALUE, MAX_HUE_VALUE) { Title = Localization.Current.editor_hsi_hue };

            if (await popup.Show(App.CurrentPage) != PopupResult.OK) return;

            _hueSlider.Slider.Value = popup.Result;

            UpdateSliderLabels();
            UpdateColor();
        }
        private async void SaturationSliderDoubleTapped()
        {
            int current = (int)System.Math.Round(_saturationSlider.Value);
            // Saturation and dimming accept 0–100; the upper bound comes from MAX_GREEN_VALUE,
            // whose value is 100.
            var popup = new IntegerValueEntryPopup(current, 0, MAX_GREEN_VALUE) { Title = Localization.Current.editor_hsi_saturation };

            if (await popup.Show(App.CurrentPage) != PopupResult.OK) return;

            _saturationSlider.Value = popup.Result;
            
            UpdateSliderLabels();
            UpdateColor();
        }
        private async void BrightnessSliderDoubleTapped()
        {
            int current = (int)System.Math.Round(_brightnessSlider.Value);
            var popup = new IntegerValueEntryPopup(current, 0, MAX_GREEN_VALUE) { Title = Localization.Current.editor_hsi_dimming };

            if (await popup.Show(App.CurrentPage) != PopupResult.OK) return;

            _brightnessSlider.Value = popup.Result;
            
            UpdateSliderLabels();
            UpdateColor();
        }

        /// <summary>
        /// Reloads the sliders from the selector's current color, for example after something else
        /// has changed it, without sending the values back.
        /// </summary>
        public void UpdateCurrentColor()
        {
            LoadColor(_colorSelector.SelectedTrueColor);
        }
    }
}
