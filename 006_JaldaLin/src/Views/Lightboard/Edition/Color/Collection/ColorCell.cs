/*
 * Lays out one list row of color swatches. The grid gets one star-width column per ColumnsCount,
 * and each column is filled by a ColorCellItem. The row's binding context is that row's slice of
 * colors. When the context changes, every item is given its color or hidden, and the owning
 * ColorCollectionView is asked to re-mark the current selection. Taps travel from an item through
 * this cell back to the collection.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ColorCell : Grid
    {
        /// <summary>
        /// Read from the collection so that the column count here matches the size of the slices
        /// the collection splits the colors into.
        /// </summary>
        private static readonly int ColumnsCount = ColorCollectionView.ColumnsCount;

        private readonly ColorCollectionView _collection;
        private readonly ColorCellItem[] _items;

        public ColorCell(ColorCollectionView collection, bool isFavorites)
        {
            _items = new ColorCellItem[ColumnsCount];

            _collection = collection;

            BackgroundColor = Color.Transparent;

            // Vertical padding is half the horizontal one; for example, a spacing of 8 gives a
            // padding of (4, 2).
            var padding = App.Sizes.Spacing / 2;
            Padding = new Thickness(padding, padding/2);
            ColumnSpacing = padding;
            RowSpacing = padding;

            // The first row takes whatever height is left for the swatch, and the second row has
            // the fixed BoxHeight of the name strip; the swatch boxes span both rows.
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Star },
                new RowDefinition { Height = ColorCellItem.BoxHeight }
            };

            var baseColumnDefinition = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinitions = new ColumnDefinitionCollection();
            for (var i = 0; i < ColumnsCount; i++)
            {
                ColumnDefinitions.Add(baseColumnDefinition);
                var item = new ColorCellItem(this, isFavorites);
                _items[i] = item;
                item.AddToCell(this, i);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var colors = BindingContext as List<IColor>;
            if (colors == null)
                return;

            for (var i = 0; i < ColumnsCount; i++)
            {
                var item = _items[i];
                // A short last row gets null for its empty columns. For example, 2 colors in 3
                // columns gives null at index 2, so that item hides itself.
                var color = i > (colors.Count - 1) ? null : colors[i];
                item.SetColor(color);
                // SetColor has just cleared the selection mark, so this puts it back when the item
                // now shows the selected color.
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

            // The height follows the width: 345 wide with 3 columns asks for 345 / 3 / 1.15 = 100.
            if (width > -1 && height > -1)
                HeightRequest = Width / ColumnsCount / 1.15;
        }
    }
}
