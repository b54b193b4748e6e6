/*
 * Shows five stacked slider rows that edit the selected color in an HSI-style model: CCT in
 * kelvin, a green offset, hue, saturation and dimming. The constructor adds each label and slider
 * pair to one StackLayout, then loads the selector's current TrueColor into the sliders. A change
 * to any slider, whether dragged or typed into a popup after a double tap, refreshes all labels.
 * It then pushes the five values back through SetHSI on the shared TrueColor and asks the selector
 * to update. The _initialization flag separates loading from editing, so filling the sliders from
 * a color does not write back into that color.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ColorHSISheet: CustomScrollView, IColorSelectorSheet
    {
        /// <summary>
        /// Range of the CCT slider in kelvin; the double-tap popup is bounded by MIN_CCT_VALUE and
        /// MAX_CCT_VALUE instead.
        /// </summary>
        private const int MAX_CCT_SLIDER_VALUE = 10000;
        private const int MIN_CCT_SLIDER_VALUE = 2000;
        private const int MAX_CCT_VALUE = 20000;
        private const int MIN_CCT_VALUE = 1750;
        /// <summary>
        /// Green offset range; UpdateColor divides by 100, so the color receives -1 to 1. The same
        /// maximum of 100 also bounds the saturation and dimming sliders and their popups.
        /// </summary>
        private const int MAX_GREEN_VALUE = 100;
        private const int MIN_GREEN_VALUE = -100;
        private const int MAX_HUE_VALUE = 360;
        private const int MIN_HUE_VALUE = 0;
        
        /// <summary>
        /// True while LoadColor assigns slider values; if a slider raises ValueChanged during that
        /// time, UpdateColor refreshes only the preview tint and does not call SetHSI on the color
        /// being read.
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
        
        public ColorHSISheet(IColorSelector colorSelector)
        {
            _colorSelector = colorSelector;
            // The bottom padding of SelmerelSizes.StandardHeight leaves space below the last
            // slider.
            _stackLayout = new StackLayout {Padding = new Thickness(8, 8, 8, SelmerelSizes.StandardHeight)};

            // Build order fixes the on-screen order, with each label above its slider; LoadColor
            // must come after these calls because it writes into all five sliders.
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
            _cctSlider = new CustomSlider
            {
                Maximum = MAX_CCT_SLIDER_VALUE,
                Minimum = MIN_CCT_SLIDER_VALUE
            };
            _cctLabel = new SelmerelLabel();
            _cctSlider.DoubleTapped += CctSliderDoubleTappedHandler;
            _cctSlider.ValueChanged += OnValueChanged;
            _stackLayout.Children.Add(_cctLabel);
            _stackLayout.Children.Add(_cctSlider);
        }

        private void BuildGreenSlider()
        {
            _greenSlider = new CustomSlider
            {
                Maximum = MAX_GREEN_VALUE,
                Minimum = MIN_GREEN_VALUE
            };
            _greenLabel = new SelmerelLabel();
            _greenSlider.DoubleTapped += GreenSliderDoubleTapped;
            _greenSlider.ValueChanged += OnValueChanged;
            _stackLayout.Children.Add(_greenLabel);
            _stackLayout.Children.Add(_greenSlider);
        }

        private void BuildHueSlider()
        {
            _hueSlider = new HueSlider();
            _hueLabel = new SelmerelLabel();
            // HueSlider is a grid that wraps a GradientSlider, so its events and values go through
            // the Slider property.
            _hueSlider.Slider.DoubleTapped += HueSliderDoubleTapped;
            _hueSlider.Slider.ValueChanged += OnValueChanged;
            _stackLayout.Children.Add(_hueLabel);
            _stackLayout.Children.Add(_hueSlider);
        }

        private void BuildSaturationSlider()
        {
            // The image name selects the track background drawn behind the picker; only Maximum is
            // set here, to 100 percent.
            _saturationSlider = new GradientSlider("saturation_slider_background.png")
                {Maximum = MAX_GREEN_VALUE};
            _saturationLabel = new SelmerelLabel();
            _saturationSlider.DoubleTapped += SaturationSliderDoubleTapped;
            _saturationSlider.ValueChanged += OnValueChanged;
            _stackLayout.Children.Add(_saturationLabel);
            _stackLayout.Children.Add(_saturationSlider);
        }

        private void BuildBrightnessSlider()
        {
            _brightnessSlider = new GradientSlider("dimming_slider_background.png")
                {Maximum = MAX_GREEN_VALUE};
            _brightnessLabel = new SelmerelLabel();
            _brightnessSlider.DoubleTapped += BrightnessSliderDoubleTapped;
            _brightnessSlider.ValueChanged += OnValueChanged;
            _stackLayout.Children.Add(_brightnessLabel);
            _stackLayout.Children.Add(_brightnessSlider);
        }

        private void UpdateSliderLabels()
        {
            // The "0" format prints no decimals, so 5499.6 shows as 5500 K while the slider keeps
            // the fraction.
            _cctLabel.Text = $"CCT: {_cctSlider.Value:0} K";
            _greenLabel.Text = $"{Localization.Current.editor_hsi_green}: {_greenSlider.Value:0}";
            _hueLabel.Text = $"{Localization.Current.editor_hsi_hue}: {_hueSlider.Slider.Value:0}";
            _saturationLabel.Text = $"{Localization.Current.editor_hsi_saturation}: {_saturationSlider.Value:0}";
            _brightnessLabel.Text = $@"{Localization.Current.editor_hsi_dimming}: {_brightnessSlider.Value:0}";
        }

        /// <summary>
        /// All five sliders share this handler; any change rewrites every label and then the color,
        /// so the handler does not need to know which slider moved.
        /// </summary>
        private void OnValueChanged(object sender, double newValue)
        {
            UpdateSliderLabels();
            UpdateColor();
        }

        private void UpdateColor()
        {
            // When the selector refuses updates, nothing changes here, not even the slider preview
            // tint.
            if (!_colorSelector.CanUpdateColor()) return;

            var cct = (float) _cctSlider.Value;
            // Percent sliders are scaled to fractions, so green 50 becomes 0.5 and saturation 100
            // becomes 1.
            var green = (float) _greenSlider.Value / 100f;
            // Hue is truncated to whole degrees, so 359.7 becomes 359.
            var hue = (int) _hueSlider.Slider.Value;
            var saturation = (float) _saturationSlider.Value / 100f;
            var brightness = (float) _brightnessSlider.Value / 100f;

            // Skipped while LoadColor runs, so loading a color never writes back into it.
            if (!_initialization)
            {
                _colorSelector.SelectedTrueColor.SetHSI(cct, green, hue, saturation, brightness, true);
                _colorSelector.UpdateColor();
            }

            // The pure hue at full saturation and half lightness tints the pickers whatever the
            // other sliders say; hue 120 gives 120/360 = 0.333, a pure green.
            var mainColor = Color.FromHsla(hue / 360d, 1f, 0.5f);

            _hueSlider.Slider.UpdateMainColor(mainColor);
            _brightnessSlider.UpdateMainColor(mainColor);
            _saturationSlider.UpdateMainColor(mainColor);
        }

        /// <summary>
        /// A null color leaves the sliders untouched. Slider values are set inside the
        /// _initialization window, then the pickers and labels are refreshed here directly, because
        /// UpdateColor may return early when the selector cannot update.
        /// </summary>
        private void LoadColor(TrueColor color)
        {
            if (color == null) return;

            _initialization = true;

            // Stored HSI values are used as they are; fractions become percentages truncated by
            // the int cast, so a brightness of 0.456 loads as 45.
            if (color.HSI_IsValid)
            {
                _brightnessSlider.Value = (int) (color.HSI_Brightness * 100);
                _greenSlider.Value = (int) (color.HSI_Green * 100);
                _saturationSlider.Value = (int) (color.HSI_Saturation * 100);
                _cctSlider.Value = (int) color.HSI_CCT;
                _hueSlider.Slider.Value = color.HSI_HUE;
            }
            else
            {
                // Without valid HSI data, element 0 of GetHSV feeds the hue and element 2, times
                // 100, feeds the brightness; saturation and green reset to 0 and CCT to 5500.
                var rgb = color.GetHSV();

                _hueSlider.Slider.Value = (int) rgb[0];
                _saturationSlider.Value = 0;
                _brightnessSlider.Value = (int) (rgb[2] * 100);
                _greenSlider.Value = 0;
                _cctSlider.Value = 5500;
            }

            // Same preview tint as in UpdateColor, computed from the hue slider that was just
            // loaded.
            var mainColor = Color.FromHsla((int)_hueSlider.Slider.Value / 360d, 1f, 0.5f);

            _hueSlider.Slider.UpdateMainColor(mainColor);
            _brightnessSlider.UpdateMainColor(mainColor);
            _saturationSlider.UpdateMainColor(mainColor);

            // Cleared before the labels are refreshed; from here on, slider changes write to the
            // color again.
            _initialization = false;

            UpdateSliderLabels();
        }

        /// <summary>
        /// A double tap opens an integer popup seeded with the rounded slider value. On OK the
        /// value is assigned and labels and color are refreshed directly; on cancel nothing
        /// changes.
        /// </summary>
        private async void CctSliderDoubleTappedHandler()
        {
            var value = (int) Math.Round(_cctSlider.Value);
            // The message shows the accepted range as 1750 K ... 20000 K.
            var message = $"{MIN_CCT_VALUE} K ... {MAX_CCT_VALUE} K";
            var popup = new IntegerValueEntryPopup(value, MIN_CCT_VALUE, MAX_CCT_VALUE)
                {Title = "CCT", Message = message};
            var result = await SelmerelNavigation.Current.ShowPopup(popup);

            if (result != PopupResult.OK) return;

            _cctSlider.Value = popup.Result;
            UpdateSliderLabels();
            UpdateColor();
        }

        private async void GreenSliderDoubleTapped()
        {
            // The rounded current value seeds the popup, which accepts -100 to 100.
            var popup = new IntegerValueEntryPopup((int) Math.Round(_greenSlider.Value), MIN_GREEN_VALUE, MAX_GREEN_VALUE)
                {Title = Localization.Current.editor_hsi_green};

            var result = await SelmerelNavigation.Current.ShowPopup(popup);

            if (result != PopupResult.OK) return;

            _greenSlider.Value = popup.Result;
            UpdateSliderLabels();
            UpdateColor();
        }

        private async void HueSliderDoubleTapped()
        {
            // Hue accepts whole degrees from 0 to 360.
            var popup = new IntegerValueEntryPopup((int) Math.Round(_hueSlider.Slider.Value), MIN_HUE_VALUE, MAX_HUE_VALUE)
                {Title = Localization.Current.editor_hsi_hue};

            var result = await SelmerelNavigation.Current.ShowPopup(popup);

            if (result != PopupResult.OK) return;

            _hueSlider.Slider.Value = popup.Result;
            UpdateSliderLabels();
            UpdateColor();
        }

        private async void SaturationSliderDoubleTapped()
        {
            // The saturation and dimming popups both accept 0 to 100.
            var popup = new IntegerValueEntryPopup((int) Math.Round(_saturationSlider.Value),
                0, MAX_GREEN_VALUE)
                {Title = Localization.Current.editor_hsi_saturation};

            var result = await SelmerelNavigation.Current.ShowPopup(popup);

            if (result != PopupResult.OK) return;

            _saturationSlider.Value = popup.Result;
            UpdateSliderLabels();
            UpdateColor();
        }

        private async void BrightnessSliderDoubleTapped()
        {
            var popup = new IntegerValueEntryPopup((int) Math.Round(_brightnessSlider.Value),
                0, MAX_GREEN_VALUE)
                {Title = Localization.Current.editor_hsi_dimming};

            var result = await SelmerelNavigation.Current.ShowPopup(popup);

            if (result != PopupResult.OK) return;

            _brightnessSlider.Value = popup.Result;
            UpdateSliderLabels();
            UpdateColor();
        }

        /// <summary>
        /// Reloads the sheet from the selector's current color, for when the color changed
        /// elsewhere; nothing is written back.
        /// </summary>
        public void UpdateCurrentColor()
        {
            LoadColor(_colorSelector.SelectedTrueColor);
        }
    }
}
