/*
 * Brightness row, shown for every program. The slider and the program's integer Brightness are
 * converted back and forth with BrightnessConvert, and the label shows the slider as text. A
 * slider change is written to the program and transmitted only when its converted integer differs
 * from the program's value. Double tap opens a percentage popup that starts at the current value.
 */
using Selmerel.Core;
using Xamarin.Forms;
using Tailormade;
using Selmerel.Remote.Forms;

namespace JaldaLin
{
    public class BrightnessElement : EditorElement
    {
        private DoubleLabel _labels;
        private CustomSlider _slider;

        public BrightnessElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        { }

        protected override bool IsActive()
        {
            return true;
        }

        protected override void RenderControls()
        {
            _labels = new DoubleLabel { Title = Localization.Current.editor_brightness };
            _slider = new CustomSlider();

            _slider.ValueChanged += SliderValueChangedHandler;
            _slider.DoubleTapped += SliderDoubleTappedHandler;

            _editor.AddElementControls(_elementIndex, _labels, _slider);
            base.RenderControls();
        }

        private async void SliderDoubleTappedHandler()
        {
            // The popup starts from the slider's current value, converted to the integer scale.
            int value = BrightnessConvert.DoubleToInt100(_slider.Value);
            PercentageValueEntryPopup popup = new PercentageValueEntryPopup(value)
            {
                Title = Localization.Current.editor_brightness,
            };
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result != PopupResult.Ok)
            {
                return;
            }

            // Only the slider and the label are set here, and the program is changed only through
            // UpdateProgram. A cancelled popup leaves both untouched.
            _slider.ValueFromUser = BrightnessConvert.Int100ToFloat(popup.PopupValue);
            UpdateLabel();
        }

        protected override void UpdateControls()
        {
            _slider.Value = BrightnessConvert.Int100ToFloat(_editor.Program.Brightness);
            UpdateLabel();
            base.UpdateControls();
        }

        protected override void UpdateProgram()
        {
            // The comparison uses the integer scale, so slider moves that convert to the same
            // integer send nothing.
            int value = BrightnessConvert.DoubleToInt100(_slider.Value);
            if (value == _editor.Program.Brightness)
            {
                return;
            }
            UpdateLabel();
            _editor.Program.Brightness = value;
            _editor.TransmitProgram();
        }

        protected override void RemoveControls()
        {
            _slider.ValueChanged -= SliderValueChangedHandler;
            _editor.RemoveElementControls(_labels, _slider);
            _labels = null;
            _slider = null;
            base.RemoveControls();
        }

        private void UpdateLabel()
        {
            _labels.Detail = BrightnessConvert.ToString(_slider.Value);
        }

        private void SliderValueChangedHandler(object sender, double e)
        {
            UpdateProgram();
        }
    }
}
