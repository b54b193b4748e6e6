/*
 * Slider row for the program's speed, with a direction control. It shows only when the EffectId
 * isn't 999, the effect's SpeedMode is 0 or 3, and the program isn't masked out for 64. The
 * program keeps a 16-bit speed where 0 means stopped, while the slider works on an 8-bit scale
 * from 1 to 254 through SpeedConvert. The direction view can switch between stopped and running.
 * UpdateProgram converts the slider back to 16 bits, writes it (or 0 when stopped) and transmits
 * on every call.
 */
using System;
using Xamarin.Forms;
using Selmerel.Core;

namespace JaldaLin
{
    public class SpeedElement : EditorElement
    {
        DoubleLabel _labels;
        CustomSlider _slider;
        SpeedDirectionView _direction;
        /// <summary>
        /// True when the program's speed is 0; while set, the slider is disabled, the label shows
        /// the stop text and 0 is written.
        /// </summary>
        bool _isStopped;
        public SpeedElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        {
        }

        protected override bool IsActive()
        {
            var effectId = _editor.Program.EffectId;
            if (effectId == 999)
            {
                return false;
            }
            var speedModel = EffectsRepository.GetEffect(effectId).SpeedMode;
            if (speedModel == 0 || speedModel == 3)
            {
                return !_editor.Program.IsMaskedOut(64);
            }
            return false;
        }

        protected override void RenderControls()
        {
            _labels = new DoubleLabel()
            {
                Title = Localization.Current.editor_speed,
            };
            _slider = new CustomSlider()
            {
                Minimum = 1,
                Maximum = 254,
            };
            _direction = new SpeedDirectionView();
            _direction.Changed += DirectionChangedHandler;
            _slider.DoubleTapped += SliderDoubleTappedHandler;
            _slider.ValueChanged += SliderValueChangedHandler;
            _editor.AddElementControls(_elementIndex, _labels, _slider, _direction);
            base.RenderControls();
        }

        protected override void UpdateControls()
        {
            int speed = _editor.Program.Speed16bit;
            _isStopped = speed == 0;
            if (speed == 0)
            {
                // A stopped program's 0 is replaced by 1000 only for the slider and label; the
                // program keeps 0.
                speed = 1000;
            }
            _slider.Value = SpeedConvert.To8bit(speed);
            UpdateLabel(speed);
            UpdateSlider();
            _direction.IsVisible = !(_editor.Program.EffectId == 999);
            // The direction view gets the raw 16-bit speed, including 0.
            _direction.SetSpeedDirection(_editor.Program.Speed16bit, _editor.Program.Direction);
            base.UpdateControls();
        }
        protected override void UpdateProgram()
        {
            int speed = SpeedConvert.To16bit(_slider.Value);
            UpdateSlider();
            UpdateLabel(speed);
            _editor.Program.Speed16bit = _isStopped ? 0 : speed;
            _editor.TransmitProgram();
        }

        protected override void RemoveControls()
        {
            _slider.ValueChanged -= SliderValueChangedHandler;
            _slider.DoubleTapped -= SliderDoubleTappedHandler;
            _direction.Changed -= DirectionChangedHandler;
            _editor.RemoveElementControls(_labels, _slider, _direction);
            _labels = null;
            _slider = null;
            _direction = null;
            base.RemoveControls();
        }

        void UpdateSlider()
        {
            _slider.IsEnabled = !_isStopped;
        }

        void UpdateLabel(int speed16bit)
        {
            _labels.Detail = _isStopped ? Localization.Current.general_speed_stop : SpeedConvert.ToStringFrom16Bit(speed16bit);
        }

        void SliderValueChangedHandler(object sender, double e)
        {
            UpdateProgram();
        }

        void DirectionChangedHandler(int direction, int speed16bit)
        {
            _editor.Program.Direction = direction;
            // Only whether the reported speed is 0 is used; the speed that gets written still
            // comes from the slider.
            _isStopped = speed16bit == 0;
            UpdateProgram();
        }

        async void SliderDoubleTappedHandler()
        {
            int speedValue = SpeedConvert.To16bit(_slider.Value);
            const double min = 0.09;
            const double max = 561;
            TimeValueEntryPopup popup = TimeValueEntryPopup.CreateFor16Bit(Localization.Current.editor_speed, speedValue, min, max);
            PopupResult res = await SelmerelNavigation.Current.ShowPopup(popup);
            if (res != PopupResult.OK)
            {
                return;
            }
            // The entered seconds pass through the 8-bit slider before UpdateProgram converts them
            // back, so the stored speed is an 8-bit slider step and not always the exact time
            // entered.
            speedValue = SpeedConvert.To16BitFromSeconds(popup.GetSeconds());
            _slider.ValueFromUser = SpeedConvert.To8bit(speedValue);
            UpdateProgram();
        }
    }
}
