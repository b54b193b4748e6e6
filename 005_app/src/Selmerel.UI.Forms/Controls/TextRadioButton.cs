using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// A text button of a radio group: the selected one is shown in the accent colour.
    /// </summary>
    public class TextRadioButton : Button, IRadioButton
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TextRadioButton), false,
            propertyChanged: (b, o, n) => ((TextRadioButton)b).UpdateColors());

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public TextRadioButton()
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
