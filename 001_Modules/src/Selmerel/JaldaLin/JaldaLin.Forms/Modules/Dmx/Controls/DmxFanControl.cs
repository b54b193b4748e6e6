/*
 * Provides a two-button on/off picker for the DMX fan, laid out as two equal star-width grid
 * columns. A click stores the choice in `Fan` and raises `FanChanged`. `IsActive` and `IsSending`
 * both switch the buttons' enabled state, and the most recent setter wins. Every change to `Fan`
 * or `IsActive` reruns `UpdateSelectedButton`, so the highlight always follows the stored value
 * and the active flag.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class DmxFanControl : Grid
    {
        private readonly TextRadioButton _offButton;
        private readonly TextRadioButton _onButton;

        /// <summary>
        /// When set to false, this disables both buttons and also clears their highlight, because
        /// `UpdateSelectedButton` requires `_active`.
        /// </summary>
        public bool IsActive
        {
            get => _active;
            set
            {
                _active = value;
                _offButton.IsEnabled = value;
                _onButton.IsEnabled = value;

                UpdateSelectedButton();
            }
        }

        private bool _isSending;

        /// <summary>
        /// Disables both buttons while a send is in progress and re-enables them afterwards,
        /// regardless of `IsActive`.
        /// </summary>
        public bool IsSending
        {
            get => _isSending;
            set
            {
                _offButton.IsEnabled = !value;
                _onButton.IsEnabled = !value;
                _isSending = value;
            }
        }

        /// <summary>
        /// A button is highlighted only when `Fan` matches it and the control is active; an
        /// inactive control shows neither button as selected.
        /// </summary>
        private void UpdateSelectedButton()
        {
            _offButton.IsSelected = Fan == DmxFan.Off && _active;
            _onButton.IsSelected = Fan == DmxFan.On && _active;
        }

        private DmxFan _fan;
        
        public DmxFan Fan
        {
            get => _fan;
            set
            {
                _fan = value;
                UpdateSelectedButton();
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the `UpdateSelectedButton` call
        /// in the constructor already sees `true` here.
        /// </summary>
        private bool _active = true;
        /// <summary>
        /// The no-op default lets the click handlers invoke the event without a null check.
        /// </summary>
        public event Action<DmxFan> FanChanged = _ => { }; 

        public DmxFanControl()
        {
            HeightRequest = SelmerelSizes.StandardHeight;
            ColumnDefinitions.Add(new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)});
            ColumnDefinitions.Add(new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)});

            _offButton = new TextRadioButton
            {
                Text = Localization.Current.general_off
            };
            _offButton.Clicked += OffButtonClickedHandler;
            Children.Add(_offButton);

            _onButton = new TextRadioButton
            {
                Text = Localization.Current.general_on
            };
            _onButton.Clicked += OnButtonClickedHandler;
            // The on button goes into column 1, row 0; the off button takes the default cell,
            // column 0, row 0.
            Children.Add(_onButton, 1, 0);

            UpdateSelectedButton();
        }

        private void OnButtonClickedHandler(object sender, EventArgs e)
        {
            Fan = DmxFan.On;
            UpdateSelectedButton();
            FanChanged(Fan);
        }

        private void OffButtonClickedHandler(object sender, EventArgs e)
        {
            Fan = DmxFan.Off;
            UpdateSelectedButton();
            FanChanged(Fan);
        }
    }
}
