/*
 * Edits the program's crossfade percentage with a slider from 0 to 100. The element is active only
 * for crossfade-speed effects that are not masked out and are not effect 999. When the controls
 * are removed, the slider value is saved. If the controls are rebuilt before UpdateControls or
 * Reset clears that value, it is first written back into Program.Fade, so the position survives
 * the element being hidden and shown again.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin {

    public class FadeElement : EditorElement {

        private DoubleLabel _labels;
        private CustomSlider _slider;
        private double? _savedSliderValue;

        public FadeElement(int elementIndex, IEditor editor) : base(elementIndex, editor) {
        }

        protected override bool IsActive() {
            // Effect 999 never shows a crossfade control, whatever its speed mode.
            if (_editor?.Program?.EffectId == 999)
                return false;
            if (EffectsRepository.GetEffect(_editor.Program.EffectId).SpeedMode != SpeedMode.CrossFade)
                return false;
            return !_editor.Program.IsMaskedOut(Mask.Crossfade);
        }

        public void Reset() {
            _savedSliderValue = null;
        }

        protected override void RenderControls() {
            if (_savedSliderValue.HasValue) {
                // The saved value goes into the program before the controls exist, so values read
                // from Program.Fade afterwards show the restored position; a saved 49.6 becomes
                // 50.
                _editor.Program.Fade = (int) Math.Round(_savedSliderValue.Value);
                _savedSliderValue = null;
            }
            _labels = new DoubleLabel {Title = Localization.Current.editor_crossfade};
            _slider = new CustomSlider {Maximum = 100};
            _slider.ValueChanged += SliderValueChangedHandler;
            _slider.DoubleTapped += SliderDoubleTappedHandler;
            _editor.AddElementControls(_elementIndex, _labels, _slider);
            base.RenderControls();
        }

        protected override void RemoveControls() {
            _savedSliderValue = _slider.Value;
            _slider.ValueChanged -= SliderValueChangedHandler;
            _editor.RemoveElementControls(_labels, _slider);
            _labels = null;
            _slider = null;
            base.RemoveControls();
        }

        protected override void UpdateControls() {
            // Loading from the program makes any saved value stale.
            _savedSliderValue = null;
            _slider.Value = _editor.Program.Fade;
            UpdateLabel();
            base.UpdateControls();
        }

        protected override void UpdateProgram() {
            // The value is rounded before comparing, so 49.6 counts as 50, equals a Fade of 50 and
            // skips the transmit.
            var sliderValue = (int)Math.Round(_slider.Value);
            if (sliderValue == _editor.Program.Fade)
                return;
            UpdateLabel();
            _editor.Program.Fade = sliderValue;
            _editor.TransmitProgram();
        }

        private async void SliderDoubleTappedHandler() {
            var popup = new PercentageValueEntryPopup((int)_slider.Value) { Title = Localization.Current.editor_crossfade };
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result != PopupResult.Ok)
                return;
            // Only the slider and the label are set here; the program is not written directly.
            _slider.ValueFromUser = popup.PopupValue;
            UpdateLabel();
        }

        private void UpdateLabel() {
            // Shown with no decimals, so 37.4 appears as 37%.
            _labels.Detail = $"{_slider.Value:0}%";
        }

        private void SliderValueChangedHandler(object sender, double e) {
            UpdateProgram();
        }
    }
}
