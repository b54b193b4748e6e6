/*
 * Shows colors in a list whose rows each hold ColumnsCount swatches. ColorCollectionView splits a
 * flat color sequence into rows and binds each row to a recycled ColorCell, which owns one
 * ColorCellItem per column. Each item stacks a selection box, an inset color swatch, a name label
 * and, for favorites, an icon inside its column. Rebinding a row writes the colors into its items,
 * clears their highlight and asks the view to highlight the one whose Id matches the selector's
 * current color. Taps go from item to cell to view, which highlights that item and passes its
 * color to the IColorSelector.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// One list row, laid out as a grid with one column per color and two rows: the swatch area and
    /// the name band.
    /// </summary>
    public class ColorCell : Grid
    {
        private readonly ColorCollectionView _collection;
        private readonly ColorCellItem[] _items;

        /// <summary>
        /// Taken from the view so that the row layout and Split agree on the row length: 3 on
        /// phones, 4 otherwise.
        /// </summary>
        private static readonly int ColumnsCount = ColorCollectionView.ColumnsCount;

        public ColorCell(ColorCollectionView collection, bool isFavorites)
        {
            _items = new ColorCellItem[ColumnsCount];
            _collection = collection;

            BackgroundColor = Colors.Transparent;
            var spacing = SelmerelSizes.Spacing / 2;
            Padding = new Thickness(spacing, spacing / 2);
            ColumnSpacing = spacing / 2;
            RowSpacing = spacing;

            // Row 0 takes the remaining height. Row 1 has the fixed height BoxHeight, which the
            // name label also requests, so the label fills that row.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition {Height = GridLength.Star},
                new RowDefinition {Height = (GridLength) ColorCellItem.BoxHeight}
            };

            var columnDefinition = new ColumnDefinition {Width = new GridLength(1d, GridUnitType.Star)};
            ColumnDefinitions = new ColumnDefinitionCollection();
            for (var i = 0; i < ColumnsCount; i++)
            {
                ColumnDefinitions.Add(columnDefinition);
                // The items are created once here and reused on every rebind; only their colors
                // and highlight change afterwards.
                _items[i] = new ColorCellItem(this, isFavorites);
                _items[i].AddToCell(this, i);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other binding context, including null, leaves the items as they were.
            if (!(BindingContext is List<IColor> colors))
            {
                return;
            }

            for (var j = 0; j < ColumnsCount; j++)
            {
                var item = _items[j];
                // Missing slots in a short last row get null, which hides those items. With 7
                // colors in rows of 3, the third row has one color, so slots 1 and 2 are hidden.
                var color = j > colors.Count - 1 ? null : colors[j];
                item.SetColor(color);
                // Rows are recycled, so an item may still carry the highlight from the row it
                // showed before. It is cleared here and then restored only if its color Id equals
                // the selected one.
                item.SetSelected(false);
                _collection.SelectItemIfNeeded(item);
            }
        }

        public void OnItemTapped(ColorCellItem item)
        {
            _collection.OnColorSelected(item);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Sizes of -1 come before layout has run and are skipped.
            if (width > -1.0 && height > -1.0)
            {
                // Height follows width. A row 360 wide with 3 columns asks for 360 / 3 / 1.15,
                // about 104.3.
                HeightRequest = Width / ColumnsCount / 1.15;
            }
        }
    }

    /// <summary>
    /// Not a view itself: it groups the controls for one column and places them into its cell's
    /// grid.
    /// </summary>
    public class ColorCellItem
    {
        private readonly ColorCell _cell;
        private readonly BoxView _selectionBox;
        private readonly BoxView _backgroundBox;
        private readonly SelmerelMicroLabel _name;
        private readonly Image _image;
        public IColor Color;

        /// <summary>
        /// Also the height of the cell's second row and of the name label.
        /// </summary>
        public static double BoxHeight => (SelmerelSizes.Spacing + SelmerelSizes.Micro) * 2;
        private static double ImageHeight => SelmerelSizes.Micro * 2;

        public ColorCellItem(ColorCell cell, bool isFavorites)
        {
            _cell = cell;
            var marginLimit = SelmerelSizes.EffectRendererBorder * 1.5;
            cell.Padding = marginLimit;
            // Bottom layer of the column. Its background turns to the accent color when the item
            // is selected, and it is the part that takes taps.
            _selectionBox = new BoxView
            {
                BackgroundColor = Colors.Transparent,
                Margin = 0
            };
            var selectionTapGestureRecognizer = new TapGestureRecognizer();
            selectionTapGestureRecognizer.Tapped += TapHandler;
            _selectionBox.GestureRecognizers.Add(selectionTapGestureRecognizer);
            // Drawn over the selection box but inset by marginLimit, so a selected item shows the
            // accent color as a frame around the swatch. InputTransparent lets taps pass through
            // to the selection box.
            _backgroundBox = new BoxView
            {
                InputTransparent = true,
                Margin = marginLimit
            };
            var bottomSpace = 0;
            // A semi-transparent gray band over the bottom of the swatch. The text is cut with an
            // ellipsis after two lines.
            _name = new SelmerelMicroLabel
            {
                BackgroundColor = SelmerelColors.GrayColor.MultiplyAlpha(0.8),
                HeightRequest = BoxHeight,
                InputTransparent = true,
                Margin = new Thickness(marginLimit, 0, marginLimit, marginLimit + bottomSpace),
                Padding = new Thickness(SelmerelSizes.Spacing / 2, 0),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation,
            };
            // Only favorites get the icon; otherwise _image stays null, which AddToCell and
            // IsVisible check.
            if (isFavorites)
            {
                _image = new Image
                {
                    HeightRequest = ImageHeight,
                    WidthRequest = ImageHeight,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(SelmerelSizes.Spacing, 0, 0, 0),
                    Source = ResourceHelper.GetImageSource("ic_action_favorite2.png"),
                    InputTransparent = true,
                    Opacity = 0.618
                };
            }
        }

        /// <summary>
        /// The order of adding sets the stacking: selection box, then swatch, then icon and name on
        /// top in row 1. Both boxes span both rows, so the swatch covers the whole column.
        /// </summary>
        public void AddToCell(Grid cell, int i)
        {
            cell.Children.Add(_selectionBox, i, 0);
            cell.Children.Add(_backgroundBox, i, 0);
            Grid.SetRowSpan(_selectionBox, 2);
            Grid.SetRowSpan(_backgroundBox, 2);
            if (_image != null)
            {
                cell.Children.Add(_image, i, 1);
            }
            cell.Children.Add(_name, i, 1);
        }

        /// <summary>
        /// Write-only. It shows or hides every control of the item together and is used for empty
        /// slots.
        /// </summary>
        private bool IsVisible
        {
            set
            {
                _backgroundBox.IsVisible = value;
                _selectionBox.IsVisible = value;
                _name.IsVisible = value;
                if (_image != null)
                {
                    _image.IsVisible = value;
                }
            }
        }

        public void SetColor(IColor color)
        {
            Color = color;
            // A null color hides the item and returns before the swatch and text are touched, so
            // these keep their old values while hidden.
            IsVisible = Color != null;
            if (Color == null)
            {
                return;
            }
            _backgroundBox.BackgroundColor = TrueColorFactoryX.FromColorDataToColor(color.ColorData);
            _name.Text = color.Name;
        }

        public void SetSelected(bool value)
        {
            _selectionBox.BackgroundColor = value ? SelmerelColors.AccentColor : Colors.Transparent;
        }
        /// <summary>
        /// Attached to the selection box's tap gesture; it passes the item up through the cell to
        /// the view.
        /// </summary>
        void TapHandler(object sender, System.EventArgs e)
        {
            _cell.OnItemTapped(this);
        }
    }

    public class ColorCollectionView : ListView
    {
        /// <summary>
        /// Fixed once, from the device type.
        /// </summary>
        public static readonly int ColumnsCount = SystemInfo.Current.IsPhone ? 3 : 4;

        private readonly IColorSelector _colorSelector;
        /// <summary>
        /// The single highlighted item. SetSelectedItem is the only place that lights an item, and
        /// it always unlights the previous one first.
        /// </summary>
        private ColorCellItem _lastItem;

        /// <summary>
        /// This caching strategy reuses ColorCell instances across rows, which is why ColorCell
        /// resets the selection on every rebind.
        /// </summary>
        public ColorCollectionView(IColorSelector colorSelector, bool isFavorites) : base(ListViewCachingStrategy.RecycleElementAndDataTemplate)
        {
            _colorSelector = colorSelector;
            BackgroundColor = Colors.Transparent;
            SelectionMode = ListViewSelectionMode.None;
            SeparatorVisibility = SeparatorVisibility.None;
            SeparatorColor = Colors.Transparent;
            ItemTemplate = new DataTemplate(() => new ViewCell {View = new ColorCell(this, isFavorites)});
            var margin = new ContentView
            {
                HeightRequest = SelmerelSizes.StandardHeight
            };
            // The footer adds blank space of StandardHeight after the last row.
            Footer = margin;
        }

        /// <summary>
        /// Cuts the list into consecutive chunks of size items, with the last chunk possibly
        /// shorter. For 7 items and size 3, the ranges start at 0, 3 and 6 and hold 3, 3 and 1
        /// items. An empty list gives no rows.
        /// </summary>
        private static IEnumerable<List<T>> Split<T>(List<T> colors, int size)
        {
            var list = new List<List<T>>();
            for (var i = 0; i < colors.Count; i += size)
            {
                list.Add(colors.GetRange(i, System.Math.Min(size, colors.Count - i)));
            }
            return list;
        }

        public void LoadColors(IEnumerable<IColor> colors)
        {
            // Replaces the whole ItemsSource, so every row is bound again.
            ItemsSource = Split(colors.ToList(), ColumnsCount);
        }

        private IColor SelectedColor => _colorSelector.SelectedColor;

        private void SetSelectedItem(ColorCellItem item)
        {
            // item is dereferenced after it is stored, so it must not be null.
            _lastItem?.SetSelected(false);
            _lastItem = item;
            _lastItem.SetSelected(true);
        }

        public void SelectItemIfNeeded(ColorCellItem item)
        {
            // Empty slots never become selected.
            if (item.Color == null) return;
            // Matching is by Id, so the highlight follows the color to whichever recycled item
            // shows it after rows are rebuilt.
            var selectedColor = SelectedColor?.Id;
            var itemColor = item.Color.Id;
            if (selectedColor == itemColor)
            {
                SetSelectedItem(item);
            }
        }

        public void OnColorSelected(ColorCellItem item)
        {
            // When the selector refuses the update, the tap changes nothing, not even the
            // highlight.
            if (!_colorSelector.CanUpdateColor()) return;
            // The item is highlighted before the selector is told about its color.
            SetSelectedItem(item);
            _colorSelector.SelectColor(item.Color);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > -1.0 && height > -1.0)
            {
                // Width 360 with 3 columns gives (int)(360 / 3 / 1.2) = 100.
                RowHeight = (int) (Width / ColumnsCount / 1.2);
            }
        }
    }
}
