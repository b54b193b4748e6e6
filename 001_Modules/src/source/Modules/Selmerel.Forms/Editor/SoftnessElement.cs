/*
 * Slider row for the program's RandomChaserFade, shown when the current effect has ChaserEnabled.
 * The slider holds the raw value from 0 to 255, while the label and the double-tap popup show it
 * as a percent. Every change goes through UpdateProgram, which writes the value and sends it with
 * TransmitProgramForChaserConfig only when it differs from the program's.
 */
using System;
using Xamarin.Forms;
using Selmerel.Core;
using Selmerel.UI.Forms;

namespace JaldaLin
{
    public class SoftnessElement : EditorElement
    {
        DoubleLabel _labels;
        CustomSlider _slider;

        public SoftnessElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        {
        }

        protected override bool IsActive()
        {
            return EffectsRepository.GetEffect(_editor.Program.EffectId).ChaserEnabled;
        }

        protected override void RenderControls()
        {
            _labels = new DoubleLabel()
            {
                Title = Localization.Current.editor_chaser_softness,
            };
            _slider = new CustomSlider()
            {
                Maximum = 255
            };
            _slider.ValueChanged += SliderValueChangedHandler;
            _slider.DoubleTapped += SliderDoubleTappedHandler;
            _editor.AddElementControls(_elementIndex, _labels, _slider);
            base.RenderControls();
        }

        async void SliderDoubleTappedHandler()
        {
            // Fills the popup with the value as a percent: 128 / 2.55 ≈ 50.2, rounded to 50.
            PercentageValueEntryPopup popup = new PercentageValueEntryPopup((int)System.Math.Round(_editor.Program.RandomChaserFade / 2.55f))
            {
                Title = Localization.Current.editor_chaser_softness
            };
            PopupResult res = await SelmerelNavigation.Current.ShowPopup(popup);

            if (res != PopupResult.OK)
            {
                return;
            }

            // Back to the raw scale, truncated: 50% becomes 127.5 and is set as 127.
            _slider.ValueFromUser = (int)(popup.PopupValue * 2.55);
            // If setting ValueFromUser has already raised ValueChanged, this call finds the value
            // unchanged and returns.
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
            _slider.Value = _editor.Program.RandomChaserFade;
            UpdateLabel();
            base.UpdateControls();
        }

        protected override void UpdateProgram()
        {
            int value = (int) Math.Round(_slider.Value);
            // If setting the slider in UpdateControls raises ValueChanged, this check stops the
            // same value from being sent again.
            if (value == _editor.Program.RandomChaserFade)
            {
                return;
            }

            UpdateLabel();
            _editor.Program.RandomChaserFade = value;
            _editor.TransmitProgramForChaserConfig();
        }

        void UpdateLabel()
        {
            // Shows the raw value as a whole percent; for example, 255 gives 100%.
            _labels.Detail = $"{_slider.Value / 2.55f: 0}%";
        }

        void SliderValueChangedHandler(object sender, double e)
        {
            UpdateProgram();
        }
    }
}
