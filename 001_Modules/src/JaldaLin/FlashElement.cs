/*
 * Edits the program's flash setting with a latch/flash switch, a release-time slider and a
 * description line. The controls use three consecutive rows from the element index; the slider row
 * at index + 1 exists only while the switch is on and is removed when it goes off. Program.Flash
 * is 0 when the switch is off; otherwise, dividing it by 10 gives the 16-bit speed value shown as
 * the release time. IsActive is false for programs opened from TEM.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin {
    public class FlashElement : EditorElement {

        private SwitchButton _flashLatchButton;
        private DoubleLabel _flashLatchLabel;

        private DoubleLabel _flashLabel;
        private CustomSlider _flashSlider;

        private DoubleLabel _descriptionDummyLabel;
        private Label _description;

        /// <summary>
        /// Holds 0 when flash is off, otherwise 100 to 6000 from the slider; divided by 10 it is a
        /// 16-bit speed value.
        /// </summary>
        private int _flashValue;

        public FlashElement(int elementIndex, IEditor editor) : base(elementIndex, editor) {
        }

        protected override bool IsActive() {
            return !_editor.Program.IsOpenedFromTEM;
        }

        protected override void RenderControls() {
            _flashLatchLabel = new DoubleLabel { Title = Localization.Current.editor_flash };
            _flashLatchButton = new SwitchButton(Localization.Current.editor_flash_latch, Localization.Current.editor_flash_flash) {
                HeightRequest = SelmerelSizes.EditorButtonHeight,
            };
            _flashLatchButton.Toggled += FlashLatchButtonToggledHandler;

            _flashLabel = new DoubleLabel { Title = Localization.Current.editor_flash_release, HeightRequest = SelmerelSizes.StandardHeight, };

            _descriptionDummyLabel = new DoubleLabel();
            _description = new SelmerelLabel {
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };

            _editor.AddElementControls(_elementIndex, _flashLatchLabel, _flashLatchButton);
            _editor.AddElementControls(_elementIndex + 2, _descriptionDummyLabel, _description);
            base.RenderControls();
        }

        private async void FlashSliderDoubleTappedHandler() {
            // Divided by 10 into 16-bit units for the popup, which accepts 0.1 to 6 seconds. The
            // result is multiplied by 10 again, so 250 units becomes 2500.
            int valueToSet = _flashValue / 10;
            var popup = TimeValueEntryPopup.CreateFor16Bit(Localization.Current.editor_flash_release, valueToSet, .1, 6);
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result != PopupResult.Ok)
                return;

            valueToSet = SpeedConvert.To16BitFromSeconds(popup.GetSeconds());
            _flashSlider.ValueFromUser = valueToSet * 10;
            // Read back from the slider and rounded, so _flashValue matches what the slider holds.
            _flashValue = (int)Math.Round(_flashSlider.Value);
            UpdateProgram();
        }

        protected override void UpdateControls() {
            _flashValue = _editor.Program.Flash;
            // Any nonzero flash turns the switch on, which makes UpdateSlider create the slider
            // row.
            _flashLatchButton.IsToggled = _flashValue > 0;
            UpdateSlider();
            UpdateTexts();
            base.UpdateControls();
        }

        protected override void UpdateProgram() {

            // Switching off forces 0. Switching on with a value of 0 makes UpdateSlider substitute
            // 100, so Program.Flash becomes 100 in that case.
            var onToggle = _flashLatchButton.IsToggled;
            if (!onToggle)
                _flashValue = 0;
            UpdateSlider();
            UpdateTexts();
            _editor.Program.Flash = _flashValue;
        }

        private void UpdateSlider() {
            bool flashEnabled = _flashLatchButton.IsToggled;
            // While the switch is on, an existing slider is only resynchronized; otherwise a new
            // slider is created and inserted at the middle row.
            if (flashEnabled) {
                if (_flashSlider != null) {
                    // this would revert to default value, preventing the double-tap custom value to stay
                    if ((int)_flashSlider.Value != _flashValue)
                        _flashSlider.Value = _flashValue;
                    return;
                }

                _flashSlider = new CustomSlider { Maximum = 6000, Minimum = 100 };
                _flashSlider.ValueChanged += FlashSliderValueChangedHandler;
                _flashSlider.DoubleTapped += FlashSliderDoubleTappedHandler;
                // A zero flash starts at the slider minimum of 100.
                _flashValue = _flashValue == 0 ? 100 : _flashValue;
                _flashSlider.Value = _flashValue;

                _editor.AddElementControls(_elementIndex + 1, _flashLabel, _flashSlider);
            }
            else {
                // Turning the switch off removes the slider row and drops the slider, so the next
                // switch-on builds a fresh one.
                if (_flashSlider != null) {
                    _editor.RemoveElementControls(_flashLabel, _flashSlider);
                    _flashSlider.ValueChanged -= FlashSliderValueChangedHandler;
                    _flashSlider = null;
                }
            }
        }

        protected override void RemoveControls() {
            if (_flashSlider != null) {
                _flashSlider.ValueChanged -= FlashSliderValueChangedHandler;
            }
            _flashLatchButton.Toggled -= FlashLatchButtonToggledHandler;
            _editor.RemoveElementControls(_flashLatchLabel, _flashLatchButton, _descriptionDummyLabel, _description, _flashSlider, _flashLabel);
            _flashLatchLabel = null;
            _flashLatchButton = null;
            _descriptionDummyLabel = null;
            _description = null;
            _flashSlider = null;
            _flashLabel = null;
            base.RemoveControls();
        }

        private void FlashSliderValueChangedHandler(object sender, double e) {
            var newValue = (int)e;
            // The value is truncated, and equal values are skipped, such as when UpdateSlider
            // writes _flashValue back into the slider.
            if (newValue == _flashValue)
                return;
            _flashValue = newValue;
            UpdateProgram();
        }

        private void FlashLatchButtonToggledHandler(object sender, EventArgs e) {
            UpdateProgram();
        }

        private void UpdateTexts() {
            // Divided by 10 to get the 16-bit value for the text, so 2500 shows as the time for
            // 250.
            _flashLabel.Detail = SpeedConvert.ToStringFrom16Bit(_flashValue / 10);
            _description.Text = _flashLatchButton.IsToggled ? Localization.Current.editor_flash_text_flash : Localization.Current.editor_flash_text_latch;
        }
    }
}
