/*
 * Chaser speed row, active only when the current effect has the chaser enabled. A 0 to 5 slider
 * maps to the program's BPMRange. Slider changes, and values entered in a popup on double tap, are
 * truncated to an integer. They are written to the program and sent as chaser config only when
 * they differ from it. The label shows the BPM text for the integer step.
 */
using Selmerel.Core;
using Xamarin.Forms;
using Selmerel.Remote.Forms;

namespace JaldaLin
{
    public class AutoBpmElement : EditorElement
    {
        private DoubleLabel _labels;
        private CustomSlider _slider;

        public AutoBpmElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        { }

        protected override bool IsActive()
        {
            return EffectsRepository.GetEffect(_editor.Program.EffectId).ChaserEnabled;
        }

        protected override void RenderControls()
        {
            _labels = new DoubleLabel { Title = Localization.Current.editor_chaser_bpm };
            _slider = new CustomSlider
            {
                Minimum = 0,
                Maximum = 5
            };

            _slider.ValueChanged += SliderValueChangedHandler;
            _slider.DoubleTapped += SliderDoubleTappedHandler;

            _editor.AddElementControls(_elementIndex, _labels, _slider);
            // Here the flag is set after the controls are added. The order differs from other
            // elements, but the flag is set before UpdateControls runs either way.
            base.RenderControls();
        }

        private async void SliderDoubleTappedHandler()
        {
            AutoBpmValuePopup popup = new AutoBpmValuePopup
            {
                Title = Localization.Current.editor_chaser_bpm,
            };
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result != PopupResult.Ok)
            {
                return;
            }

            // ValueFromUser receives the popup's value, then UpdateProgram is called explicitly to
            // apply it.
            _slider.ValueFromUser = popup.BpmValue;
            UpdateProgram();
        }

        protected override void RemoveControls()
        {
            _slider.ValueChanged -= SliderValueChangedHandler;
            _editor.RemoveElementControls(_labels, _slider);
            _labels = null;
            _slider = null;
            base.RemoveControls();
        }

        protected override void UpdateControls()
        {
            // If assigning Value raises ValueChanged, the equality guard in UpdateProgram stops a
            // retransmit of the same value.
            _slider.Value = _editor.Program.BPMRange;
            UpdateLabel();
            base.UpdateControls();
        }

        /// <summary>
        /// This replaces the base, so the editor's OnProgramUpdated is not called. Only the chaser
        /// config is transmitted.
        /// </summary>
        protected override void UpdateProgram()
        {
            // The cast truncates, so a slider value of 2.7 becomes step 2.
            int value = (int)_slider.Value;
            if (value == _editor.Program.BPMRange)
            {
                return;
            }
            UpdateLabel();
            _editor.Program.BPMRange = value;
            _editor.TransmitProgramForChaserConfig();
        }

        private void UpdateLabel()
        {
            int value = (int)_slider.Value;
            _labels.Detail = BpmIndex.ToBpmString(value);
        }

        private void SliderValueChangedHandler(object sender, double e)
        {
            UpdateProgram();
        }
    }
}
