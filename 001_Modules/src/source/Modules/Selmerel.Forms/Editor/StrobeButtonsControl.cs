/*
 * Two toggle buttons for a strobe value: on/off, and a random mode that cycles through three
 * presets. Values 4, 5 and 6 are the random fast, medium and slow presets, values of 3 or less
 * count as off, and anything above 6 is a frequency shown in Hz. Clicks change the held value,
 * refresh the buttons and raise StrobeValueChanged; UpdateStrobeValue sets the value from outside
 * without raising it.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Selmerel.Core;

namespace JaldaLin
{
    public class StrobeButtonsControl : StackLayout
    {
        const int DEFAULT_STROBE_VALUE = 240;

        const int STROBE_FAST = 4;
        const int STROBE_MEDIUM = 5;
        const int STROBE_SLOW = 6;

        TextRadioButton _onOffButton;
        TextRadioButton _randomStrobeButton;

        int _strobeValue = 0;
        /// <summary>
        /// Value restored when strobe is turned back on; it starts at 240, so the first On gives
        /// 240.
        /// </summary>
        int _previousStrobeValue = DEFAULT_STROBE_VALUE;

        /// <summary>
        /// Built per instance, so the labels are read from Localization.Current when the control is
        /// created.
        /// </summary>
        Dictionary<int, string> STROBE_DICTIONARY = new Dictionary<int, string>()
        {
            {STROBE_FAST, Localization.Current.editor_strobe_random_fast},
            {STROBE_MEDIUM, Localization.Current.editor_strobe_random_medium},
            {STROBE_SLOW, Localization.Current.editor_strobe_random_slow},
        };

        public System.Action<int> StrobeValueChanged;

        public StrobeButtonsControl()
        {
            InitializeControl();
        }

        public void UpdateStrobeValue(int strobe)
        {
            _strobeValue = strobe;
            UpdateStrobeControlUI();
        }

        public void SetOnStrobeEnabled(bool isStrobeOnEnabled)
        {
            _onOffButton.IsEnabled = isStrobeOnEnabled;
        }

        void InitializeControl()
        {
            HeightRequest = SelmerelSizes.EditorButtonHeight;
            Orientation = StackOrientation.Horizontal;
            _onOffButton = new TextRadioButton()
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = Localization.Current.general_on,
                WidthRequest = 2 * SelmerelSizes.StandardHeight,
                Command = new Command(OnOffButtonClickedHandler)
            };

            _randomStrobeButton = new TextRadioButton()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Localization.Current.editor_strobe_random,
                Command = new Command(RandomStrobeButtonClickedHandler)
            };

            Children.Add(_onOffButton);
            Children.Add(_randomStrobeButton);
        }

        void RandomStrobeButtonClickedHandler()
        {
            // Cycles slow → medium → fast → slow; from off or a frequency value, it starts at
            // slow.
            if(_strobeValue == STROBE_FAST || !STROBE_DICTIONARY.ContainsKey(_strobeValue))
            {
                _strobeValue = STROBE_SLOW;
            }
            else if(_strobeValue == STROBE_SLOW)
            {
                _strobeValue = STROBE_MEDIUM;
            }
            else
            {
                _strobeValue = STROBE_FAST;
            }

            UpdateStrobeControlUI();
            StrobeValueChanged?.Invoke(_strobeValue);
        }

        void OnOffButtonClickedHandler()
        {
            // Selected means strobe is on, so this click turns it off and saves the current value
            // for the next On.
            if(_onOffButton.IsSelected)
            {
                _previousStrobeValue = _strobeValue;
                _strobeValue = 0;
            }
            else
            {
                _strobeValue = _previousStrobeValue;
            }

            UpdateStrobeControlUI();
            StrobeValueChanged?.Invoke(_strobeValue);
        }

        void UpdateStrobeControlUI()
        {
            // Values below 4 deselect both buttons; the on/off button has just been deselected, so
            // it reads general_on.
            if(_strobeValue < STROBE_FAST)
            {
                _onOffButton.IsSelected = false;
                _randomStrobeButton.IsSelected = false;
                _randomStrobeButton.Text = Localization.Current.editor_strobe_random;
                _onOffButton.Text = _onOffButton.IsSelected ? Localization.Current.general_off : Localization.Current.general_on;
                return;
            }

            _onOffButton.IsSelected = true;

            // Only the three presets select the random button and show their own label; a
            // frequency value shows the plain random text.
            if(STROBE_DICTIONARY.ContainsKey(_strobeValue))
            {
                _randomStrobeButton.Text = STROBE_DICTIONARY[_strobeValue];
                _randomStrobeButton.IsSelected = true;
            }
            else
            {
                _randomStrobeButton.Text = Localization.Current.editor_strobe_random;
                _randomStrobeButton.IsSelected = false;
            }

            _onOffButton.Text = _onOffButton.IsSelected ? Localization.Current.general_off : Localization.Current.general_on;
        }

        public string GetStrobeTextValue(int strobe)
        {
            if(strobe > STROBE_SLOW)
            {
                // Hz = 100 / (259 − strobe): 240 gives 100/19 ≈ 5.26 Hz, 255 gives 25 Hz, and 7
                // gives about 0.40 Hz.
                double currentStrobeHz = 100d / (255 - strobe + 4);
                return $" {currentStrobeHz:F2} Hz";
            }
            if(STROBE_DICTIONARY.ContainsKey(strobe))
            {
                return STROBE_DICTIONARY[strobe];
            }
            else
            {
                // Values of 3 or less read as off.
                return Localization.Current.general_off;
            }
        }
    }
}
