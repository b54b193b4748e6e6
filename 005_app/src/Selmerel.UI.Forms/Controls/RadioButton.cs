using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// A button with a title that is one choice of several: the selected one is shown in the accent colour.
    /// </summary>
    public class RadioButton : Button, IRadioButton
    {
        private RadioButtonState _state = RadioButtonState.Unselected;

        public RadioButtonState State
        {
            get => _state;
            set
            {
                _state = value;
                UpdateColors();
            }
        }

        public bool IsSelected
        {
            get => State == RadioButtonState.Selected;
            set => State = value ? RadioButtonState.Selected : RadioButtonState.Unselected;
        }

        public string Title
        {
            get => Text;
            set => Text = value;
        }

        public RadioButton()
        {
            FontSize = SelmerelSizes.Small;
            UpdateColors();
        }

        private void UpdateColors()
        {
            BackgroundColor = IsSelected ? SelmerelColors.AccentColor : SelmerelColors.DarkGrayColor;
            TextColor = IsSelected ? SelmerelColors.Black : SelmerelColors.WhiteTextColor;
        }
    }
}
