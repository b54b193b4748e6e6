/*
 * Shows an off/single/multiple strobe selector laid out in Grid columns. Column 0 always holds
 * Off, and IsSingleVisible and IsStrobeMultiVisible add or remove the other two buttons in columns
 * 1 and 2. Each of those setters also sets its column width to star or 0, so a hidden column takes
 * no space. A click sets Strobe, refreshes the highlight and raises StrobeChanged.
 */
using System;
using Selmerel;
using Xamarin.Forms;

namespace JaldaLin
{
    public class DmxStrobeControl : Grid
    {
        private bool _active = true;
        public bool IsActive
        {
            get => _active;
            set
            {
                _active = value;
                _offButton.IsEnabled = value;
                _singleButton.IsEnabled = value;
                _multipleButton.IsEnabled = value;
                UpdateSelectedButton();
            }
        }
        
        /// <summary>
        /// Starts with an empty handler so the click handlers can call Invoke without a null check.
        /// </summary>
        public event Action<DmxStrobe> StrobeChanged = (a) => { };
        
        private readonly TextRadioButton _offButton;
        private readonly TextRadioButton _singleButton;
        private readonly TextRadioButton _multipleButton;
        /// <summary>
        /// These are kept as fields so the visibility setters can resize, add and remove the same
        /// instances.
        /// </summary>
        private readonly ColumnDefinition _columnDefinitionSingle;
        private readonly ColumnDefinition _columnDefinitionMulti;
        private bool _isSending;
        private bool _isStrobeMultiVisible;
        private bool _isSingleVisible;

        /// <summary>
        /// While sending, all buttons are disabled. Setting this to false re-enables them even if
        /// IsActive was false, so the setter called last decides.
        /// </summary>
        public bool IsSending
        {
            get => _isSending;
            set
            {
                _offButton.IsEnabled = !value;
                _singleButton.IsEnabled = !value;
                _multipleButton.IsEnabled = !value;
                _isSending = value;
            }
        }
        public bool IsStrobeMultiVisible
        {
            set
            {
                // This guard keeps repeated calls harmless; without it the same column definition
                // and button would be added twice.
                if (value == _isStrobeMultiVisible)
                    return;

                if (value)
                {
                    // The single column definition is always present from the constructor, so this
                    // one lands at index 2 to match the button's column.
                    ColumnDefinitions.Add(_columnDefinitionMulti);
                    Children.Add(_multipleButton, 2, 0);
                }
                else
                {
                    Children.Remove(_multipleButton);
                    ColumnDefinitions.Remove(_columnDefinitionMulti);
                }

                _isStrobeMultiVisible = value;
                _columnDefinitionMulti.Width = value ? GridLength.Star : 0;
                //Text of first button
                _singleButton.Text = value ? Localization.Current.dmx_settings_strobes_title_single : Localization.Current.dmx_settings_strobes_title_on; ;
                UpdateSelectedButton();
            }
        }
        public bool IsSingleVisible
        {
            set
            {
                // Unlike the multi column, the single column definition stays in the grid; only
                // its width switches between star and 0.
                if (value == _isSingleVisible) 
                    return;
                
                if (value)
                {
                    Children.Add(_singleButton, 1, 0);
                }
                else
                {
                    Children.Remove(_singleButton);
                }
                
                _isSingleVisible = value;
                _columnDefinitionSingle.Width = value ? GridLength.Star : 0;
            }
        }
        
        private void UpdateSelectedButton()
        {
            _offButton.IsSelected = Strobe == DmxStrobe.Off && _active;
            // Example: with the multi button hidden and Strobe Multiple, the "on" button is
            // highlighted. Once the multi button is shown, only the multiple button is
            // highlighted.
            _singleButton.IsSelected = (_isStrobeMultiVisible ? Strobe == DmxStrobe.Single : Strobe == DmxStrobe.Single || Strobe == DmxStrobe.Multiple) && _active;
            _multipleButton.IsSelected = Strobe == DmxStrobe.Multiple && _active;
        }

        private DmxStrobe _strobe = DmxStrobe.Unknown;
        public DmxStrobe Strobe
        {
            get => _strobe;
            set
            {
                _strobe = value;  
                UpdateSelectedButton();
            }
        }

        public DmxStrobeControl()
        {
            HeightRequest = SelmerelSizes.StandardHeight;
            
            // Column 0 holds Off. Single starts at width 0, and multi has star width but is not
            // added until IsStrobeMultiVisible becomes true.
            ColumnDefinitions.Add(new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)});
            _columnDefinitionSingle = new ColumnDefinition {Width = 0};
            _columnDefinitionMulti = new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star)};
            ColumnDefinitions.Add(_columnDefinitionSingle);

            _offButton = new TextRadioButton { AutomationId = "dmx_strobe_off", Text = Localization.Current.dmx_settings_strobes_title_none };
            _offButton.Clicked += OffButtonClickedHandler;

            // Only Off is placed now; the other buttons enter the grid through the visibility
            // setters.
            Children.Add(_offButton);

            _singleButton = new TextRadioButton{ AutomationId = "dmx_strobe_single", Text = Localization.Current.dmx_settings_strobes_title_on };
            _singleButton.Clicked += SingleButtonClickedHandler;
            
            
            _multipleButton = new TextRadioButton{ AutomationId = "dmx_strobe_multiple", Text = Localization.Current.dmx_settings_strobes_title_multiple };
            _multipleButton.Clicked += MultipleButtonClickedHandler;

            // Strobe is still Unknown here, so every button starts unhighlighted.
            UpdateSelectedButton();
        }

        private void MultipleButtonClickedHandler(object sender, EventArgs e)
        {
            Strobe = DmxStrobe.Multiple;
            UpdateSelectedButton();
            // Raised after the highlight is updated, with the new value, even if it did not
            // change.
            StrobeChanged.Invoke(Strobe);
        }

        private void SingleButtonClickedHandler(object sender, EventArgs e)
        {
            Strobe = DmxStrobe.Single;
            UpdateSelectedButton();
            StrobeChanged.Invoke(Strobe);
        }

        private void OffButtonClickedHandler(object sender, EventArgs e)
        {
            Strobe = DmxStrobe.Off;
            UpdateSelectedButton();
            StrobeChanged.Invoke(Strobe);
        }
    }
}
