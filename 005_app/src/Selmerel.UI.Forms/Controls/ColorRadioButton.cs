using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// A colour swatch button of a radio group: its Color fills it, the border shows SelectedColor when selected
    /// (a TrueColor: the layer colour bar edits the selected colour in place).
    /// </summary>
    public class ColorRadioButton : Button, IRadioButton
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(ColorRadioButton), false,
            propertyChanged: (b, o, n) => ((ColorRadioButton)b).UpdateColors());

        private Color _color = SelmerelColors.GrayColor;
        private TrueColor _selectedColor = SelmerelColors.AccentColor;

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public Color Color
        {
            get => _color;
            set { _color = value; UpdateColors(); }
        }

        public TrueColor SelectedColor
        {
            get => _selectedColor;
            set { _selectedColor = value; UpdateColors(); }
        }

        public Thickness ButtonPadding { get; set; }

        public ColorRadioButton()
        {
            BorderWidth = 2;
            UpdateColors();
        }

        public void RemoveFromParent()
        {
            (Parent as Layout<View>)?.Children.Remove(this);
        }

        private void UpdateColors()
        {
            BackgroundColor = _color;
            BorderColor = IsSelected ? _selectedColor : SelmerelColors.Transparent;
        }
    }
}
