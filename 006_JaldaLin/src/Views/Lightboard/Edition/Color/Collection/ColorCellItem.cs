/*
 * Builds one swatch inside a ColorCell from stacked views. A tappable selection box sits under a
 * background box painted with the color, with a translucent strip holding the color name at the
 * bottom and, on favorites, an icon. AddToCell places these views into one column of the cell's
 * grid, SetColor fills them or hides them, and SetSelected paints the selection box in the accent
 * color. Because of its negative margin, the selection box's color shows as an outline around the
 * background box, which is inset by 1.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class ColorCellItem
    {
        private readonly ColorCell _cell;

        private readonly BoxView _selectionBox;
        private readonly BoxView _backgroundBox;
        private readonly BoxView _line;
        private readonly SelmerelLabel _name;
        private readonly Image _image;

        /// <summary>
        /// Null when this column has no color for the current row. SelectItemIfNeeded and
        /// OnColorSelected read it.
        /// </summary>
        public IColor Color;

        public ColorCellItem(ColorCell cell, bool isFavorites)
        {
            _cell = cell;

            _selectionBox = new BoxView
            {
                BackgroundColor = Xamarin.Forms.Color.Transparent,
                Margin = -App.Sizes.EffectRendererBorder // act as a padding, required to display the outline of the selected box
            };
            // Only the selection box takes taps. The views above it are InputTransparent, so a tap
            // anywhere on the swatch reaches it.
            _selectionBox.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => cell.OnItemTapped(this)) });

            _backgroundBox = new BoxView
            {
                InputTransparent = true,
                Margin = 1
            };

            // Its height equals the grid's second row, so the strip covers exactly the name row.
            _line = new BoxView
            {
                BackgroundColor = Xamarin.Forms.Color.FromUint(0x80202020),
                HeightRequest = BoxHeight,
                VerticalOptions = LayoutOptions.End,
                InputTransparent = true
            };

            var padding = App.Sizes.Spacing / 2;
            _name = new SelmerelLabel
            {
                TextColor = Xamarin.Forms.Color.White,
                HeightRequest = ImageHeight,
                FontSize = App.Sizes.Micro,
                InputTransparent = true,
                Margin = new Thickness(padding, 0, padding, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            };

            // Only favorites get the icon. Otherwise _image stays null, which AddToCell and
            // IsVisible check for.
            if (isFavorites)
            {
                _image = new Image
                {
                    HeightRequest = ImageHeight,
                    WidthRequest = ImageHeight,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(App.Sizes.Spacing, 0, 0, 0),
                    Source = ResourceHelper.GetImageSource("ic_action_favorite2.png"),
                    InputTransparent = true,
                    Opacity = .618
                };
            }
        }

        /// <summary>
        /// The order of adding sets the stacking: selection box lowest, then background, strip,
        /// icon, and the name on top. Both boxes span rows 0 and 1, while the strip, icon and name
        /// sit in row 1 only.
        /// </summary>
        public void AddToCell(Grid cell, int i)
        {
            cell.Children.Add(_selectionBox, i, 0);
            cell.Children.Add(_backgroundBox, i, 0);
            cell.Children.Add(_line, i, 1);
            Grid.SetRowSpan(_selectionBox, 2);
            Grid.SetRowSpan(_backgroundBox, 2);
            if (_image != null)
                cell.Children.Add(_image, i, 1);
            cell.Children.Add(_name, i, 1);
        }

        /// <summary>
        /// Write-only; it shows or hides the whole swatch together.
        /// </summary>
        private bool IsVisible
        {
            set
            {
                _backgroundBox.IsVisible = value;
                _selectionBox.IsVisible = value;
                _line.IsVisible = value;
                _name.IsVisible = value;
                if (_image != null)
                    _image.IsVisible = value;
            }
        }

        public void SetColor(IColor color)
        {
            Color = color;

            // Clearing first keeps a recycled item from carrying the mark of the color it showed
            // before. The collection re-marks it afterwards if it matches.
            SetSelected(false);

            // A null color hides every view, leaving the column blank; the text and fill are then
            // left as they were.
            IsVisible = Color != null;

            if (Color == null)
                return;

            _backgroundBox.BackgroundColor = TrueColorFactoryX.FromColorDataToColor(color.ColorData);
            _name.Text = color.Name;
        }

        public void SetSelected(bool value)
        {
            _selectionBox.BackgroundColor = value ? App.Colors.AccentColor : Xamarin.Forms.Color.Transparent;
        }

        /// <summary>
        /// Two lines of micro text, matching the label's MaxLines of 2.
        /// </summary>
        private static double ImageHeight => App.Sizes.Micro * 2;

        /// <summary>
        /// For example, a spacing of 8 and a micro size of 10 give (8 + 10) * 2 = 36.
        /// </summary>
        public static double BoxHeight => (App.Sizes.Spacing + App.Sizes.Micro) * 2;
    }
}
