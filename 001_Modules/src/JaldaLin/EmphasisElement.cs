/*
 * Edits the chaser emphasis as a slider from 0 to 5, shown to the user as -2 to +3. Each slider
 * value becomes a color wheel flag and a timeline parameter in a ChaserConfig built from
 * RandomChaserConfig. That config is then written back to the program and transmitted. IsActive is
 * true only for effects with the chaser enabled.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin {

    public class EmphasisElement : EditorElement {

        private DoubleLabel _labels;
        private CustomSlider _slider;
        private ChaserConfig _config;
        /// <summary>
        /// Holds the last emphasis read from or sent to the program; UpdateProgram compares against
        /// it to skip unchanged values.
        /// </summary>
        private int _emphasis;

        public EmphasisElement(int elementIndex, IEditor editor) : base(elementIndex, editor) {
        }

        protected override bool IsActive() {
            return EffectsRepository.GetEffect(_editor.Program.EffectId).ChaserEnabled;
        }

        protected override void RenderControls() {
            _labels = new DoubleLabel { Title = Localization.Current.editor_chaser_emphasis }; ;
            _slider = new CustomSlider { Maximum = 5 };
            _slider.ValueChanged += SliderValueChangedHandler;
            _slider.DoubleTapped += SliderDoubleTappedHandler;

            _editor.AddElementControls(_elementIndex, _labels, _slider);
            base.RenderControls();
        }

        private async void SliderDoubleTappedHandler() {
            // The popup works in displayed units, so 2 is subtracted here and added back on Ok;
            // for example, slider 4 opens as 2.
            var value = (int)Math.Round(_slider.Value - 2);
            var popup = new IntegerValueEntryPopup(value, -2, 3) { Title = Localization.Current.editor_chaser_emphasis };
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result != PopupResult.Ok)
                return;
            _slider.ValueFromUser = popup.Result + 2;
            // Called directly after setting the slider. If the change already went through
            // ValueChanged, the _emphasis check makes this call a no-op.
            UpdateProgram();
        }

        protected override void RemoveControls() {
            _slider.ValueChanged -= SliderValueChangedHandler;
            _editor.RemoveElementControls(_labels, _slider);
            _labels = null;
            _slider = null;
            base.RemoveControls();
        }

        protected override void UpdateControls() {
            _config = new ChaserConfig(_editor.Program.RandomChaserConfig);
            // _emphasis is set before the slider, so an update triggered by that assignment sees
            // no change and transmits nothing.
            _emphasis = _config.GetEmphasis();
            _slider.Value = _emphasis;
            UpdateLabel();
            base.UpdateControls();
        }

        protected override void UpdateProgram() {
            var sliderValue = (int)_slider.Value;
            if (sliderValue == _emphasis)
                return;

            // Slider 1 gives color wheel 1 and timeline value 1 and is shown as -1. Slider 4 gives
            // wheel 0 and timeline 3 and is shown as +2.
            _config.SetColorWheel(GetColorWheel(sliderValue));
            _config.SetTimelineParams(ConvertEmphasis(sliderValue));
            // Reads the emphasis back from the updated config to check that the two setters
            // round-trip to the same value; a mismatch stops in the debugger.
            if (sliderValue != _config.GetEmphasis())
                System.Diagnostics.Debugger.Break();
            _emphasis = sliderValue;
            UpdateLabel();
            _editor.Program.RandomChaserConfig = _config.GetDec();
            _editor.TransmitProgramForChaserConfig();
        }

        private void UpdateLabel() {
            // A plus sign is added for zero and above, so slider 2 reads +0 and slider 0 reads -2.
            _labels.Detail = $"{(_emphasis-2 >= 0 ? "+" : "")}{_emphasis-2}";
        }

        private void SliderValueChangedHandler(object sender, double e) {
            UpdateProgram();
        }

        private static int GetColorWheel(int emphasis) {
            if (emphasis == 1 || emphasis == 3)
                return 1;
            return 0;
        }

        /// <summary>
        /// Values map in pairs: 0 and 1 give 1, 2 and 3 give 0, 4 gives 3, and 5 gives 2. Within
        /// the pairs 0/1 and 2/3, GetColorWheel tells the two members apart. Any other value gives
        /// 0.
        /// </summary>
        private static int ConvertEmphasis(int emphasis) {
            switch (emphasis) {
                case 0: case 1:
                    return 1;
                case 2: case 3:
                    return 0;
                case 4:
                    return 3;
                case 5:
                    return 2;
            }
            return 0;
        }
    }
}
