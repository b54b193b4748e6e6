/*
 * Strobe row that combines a label, a slider and a StrobeButtonsControl, shown unless the
 * program's EffectId is 999. _strobe holds the strobe value: 0 is off, 4 to 6 are random presets
 * and higher values a frequency. The slider maps values above 6 through LogStrobeHelper, and a
 * double-tap popup edits the frequency in Hz. Slider, buttons and popup all set _strobe and call
 * UpdateProgram, which syncs every control, writes the program and transmits.
 */
using Xamarin.Forms;
using Selmerel.Core;
using Selmerel.UI.Forms;

namespace JaldaLin
{
    public class StrobeElement : EditorElement
    {
        const int DEFAULT_STROBE_VALUE = 240;

        DoubleLabel _label;
        StrobeButtonsControl _strobeControl;
        CustomSlider _slider;
        int _strobe;
        /// <summary>
        /// False while UpdateControls sets the slider, so the ValueChanged this raises is ignored;
        /// also false before the first update.
        /// </summary>
        bool _isControlUpdated;

        public StrobeElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        {
        }

        protected override bool IsActive()
        {
            if (_editor?.Program?.EffectId == 999)
            {
                return false;
            }
            return true;
        }

        protected override void RenderControls()
        {
            _label = new DoubleLabel()
            {
                Title = Localization.Current.editor_strobe,
            };
            _slider = new CustomSlider()
            {
                Maximum = 100
            };
            _slider.ValueChanged += SliderValueChangedHandler;
            _strobeControl = new StrobeButtonsControl();
            _strobeControl.StrobeValueChanged += StrobeButtonsChanged;
            _slider.DoubleTapped += SliderDoubleTappedHandler;
            _editor.AddElementControls(_elementIndex, _label, _slider, _strobeControl);
            base.RenderControls();
        }

        async void SliderDoubleTappedHandler()
        {
            // Fills the popup from the current value, rounded to 2 decimals and clamped to 0.4–25
            // Hz: strobe 0 gives 100/259 ≈ 0.39, which is raised to 0.4.
            double currentStrobeHz = 100 / (255 - (double)_strobe + 4);
            currentStrobeHz = System.Math.Round(currentStrobeHz, 2);
            double min = 0.4;
            double max = 25;
            if (currentStrobeHz < min)
            {
                currentStrobeHz = min;
            }
            else if (currentStrobeHz > max)
            {
                currentStrobeHz = max;
            }
            StrobeValueEntryPopup popup = new StrobeValueEntryPopup(currentStrobeHz, min, max)
            {
                Title = Localization.Current.editor_strobe
            };
            PopupResult res = await SelmerelNavigation.Current.ShowPopup(popup);
            if (res != PopupResult.OK)
            {
                return;
            }
            currentStrobeHz = popup.PopupValue;
            // Inverse of the Hz formula, truncated: 5 Hz gives 259 − 20 = 239.
            _strobe = (int)(255 - (100 / currentStrobeHz) + 4);
            _slider.ValueFromUser = ToSlider(_strobe);
            UpdateProgram();
        }

        static double ToSlider(int strobe)
        {
            // Values above 6 are shifted down by 7 before the log mapping; off and the presets put
            // the slider where the default 240 would be (240 − 7 = 233).
            return strobe > 6
                ? LogStrobeHelper.LinToLog(strobe - 7)
                : LogStrobeHelper.LinToLog(233);
        }

        static int FromSlider(double e)
        {
            // Rounds the slider position half away from zero, then adds 7 back to undo the offset
            // in ToSlider.
            return LogStrobeHelper.LogToLin((int) System.Math.Round(e, 0, System.MidpointRounding.AwayFromZero)) + 7;
        }

        protected override void UpdateControls()
        {
            _isControlUpdated = false;
            _strobe = _editor.Program.Strobe;
            Effect effect;
            effect = EffectsRepository.GetEffect(_editor.Program.EffectId);
            // Permission 2 disables the on button and treats 0 as the effect's DefaultStrobe; 3
            // enables the button; other values leave it as it was. The replaced value isn't
            // written to the program here.
            if (effect.StrobePermission == 2)
            {
                _strobeControl.SetOnStrobeEnabled(false);
                _strobe = _strobe == 0 ? effect.DefaultStrobe : _strobe;
            }
            else if (effect.StrobePermission == 3)
            {
                _strobeControl.SetOnStrobeEnabled(true);
            }
            _slider.Value = ToSlider(_strobe);
            UpdateLabel();
            UpdateSlider();
            _strobeControl.UpdateStrobeValue(_strobe);
            _isControlUpdated = true;
        }

        protected override void UpdateProgram()
        {
            UpdateLabel();
            UpdateSlider();
            _strobeControl.UpdateStrobeValue(_strobe);
            _editor.Program.Strobe = _strobe;
            _editor.TransmitProgram();
        }

        protected override void RemoveControls()
        {
            _slider.ValueChanged -= SliderValueChangedHandler;
            _strobeControl.StrobeValueChanged -= StrobeButtonsChanged;
            _editor.RemoveElementControls(_label, _slider, _strobeControl);
            _label = null;
            _slider = null;
            _strobeControl = null;
            base.RemoveControls();
        }

        void SliderValueChangedHandler(object sender, double e)
        {
            if (!_isControlUpdated)
            {
                return;
            }

            int value = FromSlider(e);
            // Unchanged values are ignored, so slider moves within one step don't transmit again.
            if (value == _strobe)
            {
                return;
            }

            _strobe = value;
            UpdateProgram();
        }

        void StrobeButtonsChanged(int strobe)
        {
            _strobe = strobe;
            UpdateProgram();
        }

        void UpdateLabel()
        {
            _label.Detail = _strobeControl.GetStrobeTextValue(_strobe);
        }

        void UpdateSlider()
        {
            // Off (0) disables the slider; the presets 4 to 6 keep it enabled.
            _slider.IsEnabled = _strobe != 0;
        }
    }
}
