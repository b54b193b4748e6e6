/*
 * Two-button strobe picker that keeps an int strobe value and mirrors it into the buttons'
 * selection and text. Values below 4 mean off, 4 to 6 are the random fast, medium and slow modes,
 * and larger values are a frequency. The buttons change the value and report it through
 * StrobeValueChanged, while UpdateStrobeValue sets it from outside without raising that callback.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public class StrobeButtonsControl : StackLayout
    {
        private const int DEFAULT_STROBE_VALUE = 240;

        private const int STROBE_FAST = 4;
        private const int STROBE_MEDIUM = 5;
        private const int STROBE_SLOW = 6;

        private TextRadioButton _onOffButton;
        private TextRadioButton _randomStrobeButton;

        private int _strobeValue;
        /// <summary>
        /// Restored when the strobe is switched back on; starts at 240 so the first switch-on has a
        /// frequency.
        /// </summary>
        private int _previousStrobeValue = DEFAULT_STROBE_VALUE;

        /// <summary>
        /// Labels are read from Localization.Current once, when the instance is constructed.
        /// </summary>
        private Dictionary<int, string> STROBE_DICTIONARY = new Dictionary<int, string>
        {
            { STROBE_FAST, Localization.Current.editor_strobe_random_fast },
            { STROBE_MEDIUM, Localization.Current.editor_strobe_random_medium },
            { STROBE_SLOW, Localization.Current.editor_strobe_random_slow },
        };

        public Action<int> StrobeValueChanged;

        public StrobeButtonsControl()
        {
            InitializeControl();
        }

        /// <summary>
        /// Does not invoke StrobeValueChanged, so pushing a value in from outside does not echo
        /// back.
        /// </summary>
        public void UpdateStrobeValue(int strobe)
        {
            _strobeValue = strobe;
            UpdateStrobeControlUI();
        }

        /// <summary>
        /// Only the on/off button is affected; the random button stays usable.
        /// </summary>
        public void SetOnStrobeEnabled(bool isStrobeOnEnabled)
        {
            this._onOffButton.IsEnabled = isStrobeOnEnabled;
        }

        #region Private methods

        public string GetStrobeTextValue(int strobe)
        {
            // Above 6 the value maps to 100 / (259 - strobe) Hz: 255 gives 25.00 Hz, 240 gives
            // 5.26 Hz, 7 gives 0.40 Hz. The formatted text starts with a space.
            if (strobe > 6)
            {
                double formula = 100.0 / (255 - strobe + 4);
                return $" {formula:F2} Hz";
            }
            else if (STROBE_DICTIONARY.ContainsKey(strobe))
            {
                return STROBE_DICTIONARY[strobe];
            }
            else
            {
                return Localization.Current.general_off;
            }
        }

        private void InitializeControl()
        {
            this.HeightRequest = App.Sizes.EditorButtonHeight;
            this.Orientation = StackOrientation.Horizontal;

            _onOffButton = new TextRadioButton
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = Localization.Current.general_on,
                WidthRequest = 2 * App.Sizes.StandardHeight,
                Command = new Command(OnOffButtonClickedHandler),
            };

            _randomStrobeButton = new TextRadioButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Localization.Current.editor_strobe_random,
                Command = new Command(RandomStrobeButtonClickedHandler),
            };

            this.Children.Add(_onOffButton);
            this.Children.Add(_randomStrobeButton);
        }

        #endregion

        #region Handlers

        private void RandomStrobeButtonClickedHandler()
        {
            // Cycles slow, medium, fast, then back to slow; from off or a frequency value the
            // first click picks slow (6).
            if (_strobeValue == STROBE_FAST || !STROBE_DICTIONARY.ContainsKey(_strobeValue))
                _strobeValue = STROBE_SLOW;
            else if (_strobeValue == STROBE_SLOW)
                _strobeValue = STROBE_MEDIUM;
            else
                _strobeValue = STROBE_FAST;

            UpdateStrobeControlUI();
            StrobeValueChanged?.Invoke(_strobeValue);
        }

        private void OnOffButtonClickedHandler()
        {
            // When the button shows strobe as on, the current value is stashed and replaced with
            // 0; otherwise the stashed value comes back, 240 if none was stashed.
            if (_onOffButton.IsSelected)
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

        private void UpdateStrobeControlUI()
        {
            // Below 4 both buttons are deselected, and since IsSelected was just cleared the
            // on/off text always ends up as general_on.
            if (_strobeValue < STROBE_FAST)
            {
                _onOffButton.IsSelected = false;
                _randomStrobeButton.IsSelected = false;
                _randomStrobeButton.Text = Localization.Current.editor_strobe_random;
                _onOffButton.Text = _onOffButton.IsSelected ? Localization.Current.general_off :
                    Localization.Current.general_on;
            }
            else
            {
                // At 4 or more the on/off button is selected and reads general_off; the random
                // button is selected and labelled only for 4 to 6, and reset for frequency values.
                _onOffButton.IsSelected = true;
                if (STROBE_DICTIONARY.ContainsKey(_strobeValue))
                {
                    _randomStrobeButton.Text = STROBE_DICTIONARY[_strobeValue];
                    _randomStrobeButton.IsSelected = true;
                }
                else
                {
                    _randomStrobeButton.Text = Localization.Current.editor_strobe_random;
                    _randomStrobeButton.IsSelected = false;
                }
                _onOffButton.Text = _onOffButton.IsSelected ? Localization.Current.general_off :
                    Localization.Current.general_on;
            }
        }

        #endregion
    }

}
