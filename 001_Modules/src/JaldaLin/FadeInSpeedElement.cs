/*
 * Edits the program's 16-bit speed for time-based effects through an 8-bit slider. SpeedConvert
 * maps between the program's 16-bit value, the slider's 8-bit value and seconds. The nested
 * InvertedSlider stores 255 minus the value, so the range 1 to 254 runs reversed along the track,
 * while this class reads and writes normal 8-bit values.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin {
    public class FadeInSpeedElement : EditorElement {

        private DoubleLabel _labels;
        private InvertedSlider _slider;

        public FadeInSpeedElement(int elementIndex, IEditor editor) : base(elementIndex, editor) {
        }

        protected override bool IsActive() {
            return EffectsRepository.GetEffect(_editor.Program.EffectId).SpeedMode == SpeedMode.TimeBased;
        }

        protected override void RenderControls() {
            _labels = new DoubleLabel { Title = Localization.Current.editor_fadein };
            _slider = new InvertedSlider { Minimum = 1, Maximum = 254 };
            _slider.DoubleTapped += SliderDoubleTapHandler;
            _slider.ValueChanged += SliderValueChangedHandler;

            _editor.AddElementControls(_elementIndex, _labels, _slider);
            base.RenderControls();
        }

        protected override void UpdateControls() {
            var rawProgSpeed = _editor.Program.Speed16bit;
            // Only the controls use 1000; the program keeps 0 until the slider moves. Because of
            // this substitution the slider is always enabled here, and the stop text appears only
            // when UpdateProgram converts to 0.
            if (rawProgSpeed == 0)
                rawProgSpeed = 1000; // set default
            var value = SpeedConvert.To8bit(rawProgSpeed);
            _slider.Value = value;
            UpdateSlider(rawProgSpeed);
            UpdateLabel(rawProgSpeed);
            base.UpdateControls();
        }

        protected override void UpdateProgram() {
            // Reads through the inverted Value, so a base slider position of 55 is taken as 8-bit
            // 200 before conversion.
            var value = SpeedConvert.To16bit(_slider.Value);
            if (value == _editor.Program.Speed16bit)
                return;
            // The enabled state and the label are updated before the program, so they match the
            // value being sent.
            UpdateSlider(value);
            UpdateLabel(value);

            _editor.Program.Speed16bit = value;
            _editor.TransmitProgram();
        }

        protected override void RemoveControls() {
            _slider.ValueChanged -= SliderValueChangedHandler;
            _slider.DoubleTapped -= SliderDoubleTapHandler;
            _editor.RemoveElementControls(_labels, _slider);
            _labels = null;
            _slider = null;
            base.RemoveControls();
        }

        private void UpdateLabel(int speed16bit) {
            if (speed16bit == 0)
                _labels.Detail = Localization.Current.general_speed_stop;
            else
                _labels.Detail = SpeedConvert.ToStringFrom16Bit(speed16bit);
        }

        private void UpdateSlider(int speed16bit) {
            _slider.IsEnabled = speed16bit != 0;
        }

        private void SliderValueChangedHandler(object sender, double e) {
            UpdateProgram();
        }

        private async void SliderDoubleTapHandler() {
            var sliderValue = SpeedConvert.To16bit(_slider.Value);
            var popup = TimeValueEntryPopup.CreateFor16Bit(Localization.Current.editor_fadein, sliderValue, .09, 561);
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result != PopupResult.Ok)
                return;

            sliderValue = SpeedConvert.To16BitFromSeconds(popup.GetSeconds());
            // Seconds go to 16-bit and then to 8-bit, and ValueFromUser inverts once more for the
            // base slider.
            var sliderparams = SpeedConvert.To8bit(sliderValue);
            _slider.ValueFromUser = sliderparams;
            // Called explicitly so the entry reaches the program even if the slider reports
            // nothing; the equality check skips repeats.
            UpdateProgram();
        }

        /// <summary>
        /// Uses new rather than override, so only references typed as InvertedSlider see inverted
        /// values. Base-typed code and the ValueChanged argument carry the raw position, which is
        /// why the handler reads _slider.Value instead of e.
        /// </summary>
        private class InvertedSlider : CustomSlider {
            public new double Value {
                get => InvertValue(base.Value);
                set => base.Value = InvertValue(value);
            }

            public new double ValueFromUser {
                set => base.ValueFromUser = InvertValue(value);
            }

            private double InvertValue(double value) {
                // Maps v to 255 - v: 1 becomes 254 and 254 becomes 1, so applying it twice returns
                // the original.
                return -(value - 255);
            }
        }
    }
}
