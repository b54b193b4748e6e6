/*
 * Edits the program's CrossfadeTime, shown as a fade-in time, with a slider from 0 to 1000 in
 * 16-bit speed units. The element is inactive for effects whose group has id 3. A double tap opens
 * a time entry limited to 0 to 10 seconds and converts the answer back to 16-bit units.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin {

    public class FadeInElement : EditorElement {

        private DoubleLabel _labels;
        private CustomSlider _slider;

        public FadeInElement(int elementIndex, IEditor editor) : base(elementIndex, editor) {
        }

        protected override bool IsActive() {
            bool isActive = false;
            int programEffectId = 0;
            // Any exception from reading the program or looking up the group is reported with the
            // effect id, and the element stays inactive instead of failing.
            try {
                programEffectId = _editor.Program.EffectId;
                isActive = EffectsRepository.GetGroup(programEffectId).EffectId != 3;
            }
            catch (Exception e) {
                Tiamat.ShitHappens(e, $"{nameof(programEffectId)}={programEffectId}");
            }
            return isActive;
        }

        protected override void RenderControls() {
            _labels = new DoubleLabel { Title = Localization.Current.editor_fadein };
            _slider = new CustomSlider { Maximum = 1000 };
            _slider.ValueChanged += SliderValueChangedHandler;
            _slider.DoubleTapped += SliderDoubleTapHandler;

            _editor.AddElementControls(_elementIndex, _labels, _slider);
            base.RenderControls();
        }

        private async void SliderDoubleTapHandler() {
            var sliderValue = (int)_slider.Value;
            // The popup is given the current raw 16-bit value, and the seconds entered come back
            // through SpeedConvert.
            var popup = TimeValueEntryPopup.CreateFor16Bit(Localization.Current.editor_fadein, sliderValue, 0, 10);
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result != PopupResult.Ok)
                return;

            sliderValue = SpeedConvert.To16BitFromSeconds(popup.GetSeconds());
            // Only the slider and the label are set here; the program is not written directly.
            _slider.ValueFromUser = sliderValue;
            UpdateLabel();
        }

        protected override void UpdateControls() {
            _slider.Value = _editor.Program.CrossfadeTime;
            UpdateLabel();
            base.UpdateControls();
        }

        protected override void UpdateProgram() {
            // Rounding before comparing avoids a transmit when a fractional slider position
            // matches the stored time.
            var sliderValue = (int)Math.Round(_slider.Value);
            if (sliderValue == _editor.Program.CrossfadeTime)
                return;
            UpdateLabel();
            _editor.Program.CrossfadeTime = sliderValue;
            _editor.TransmitProgram();
        }

        protected override void RemoveControls() {
            _slider.ValueChanged -= SliderValueChangedHandler;
            _editor.RemoveElementControls(_labels, _slider);
            _labels = null;
            _slider = null;
            base.RemoveControls();
        }

        private void UpdateLabel() {
            // The label formats the truncated slider value, while UpdateProgram stores the rounded
            // one.
            _labels.Detail = SpeedConvert.ToStringFrom16Bit((int) _slider.Value);
        }

        private void SliderValueChangedHandler(object sender, double e) {
            UpdateProgram();
        }
    }
}
