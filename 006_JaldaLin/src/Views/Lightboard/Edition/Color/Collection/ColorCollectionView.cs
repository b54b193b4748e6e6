/*
 * Shows colors as rows of swatches. LoadColors cuts the color list into row-sized chunks that
 * become the ItemsSource, and each chunk is drawn by a ColorCell. The view remembers the last item
 * marked selected, so at most one highlight is shown. Taps are forwarded to the IColorSelector
 * only when it allows a change. Row height follows the view's width.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ColorCollectionView : ListView
    {
        /// <summary>
        /// 3 columns on phones and 4 on other devices; ColorCell reads this value too.
        /// </summary>
        public static readonly int ColumnsCount = Device.Idiom == TargetIdiom.Phone ? 3 : 4;

        private readonly IColorSelector _colorSelector;

        private BoxView _lastSelectedBox;
        private ColorCellItem _lastItem;

        public ColorCollectionView(IColorSelector colorSelector, bool isFavorites)
            : base(ListViewCachingStrategy.RecycleElementAndDataTemplate)
        {
            _colorSelector = colorSelector;

            BackgroundColor = Color.Transparent;

            // The ListView's own selection is switched off; highlighting is done by the items
            // themselves.
            SelectionMode = ListViewSelectionMode.None;
            SeparatorVisibility = SeparatorVisibility.None;
            SeparatorColor = Color.Transparent;

            ItemTemplate = new DataTemplate(() => new ViewCell
            {
                View = new ColorCell(this, isFavorites)
            });
        }

        /// <summary>
        /// For example, 7 colors with size 3 give [0..2], [3..5] and [6]. An empty list gives no
        /// rows.
        /// </summary>
        private static IEnumerable<List<T>> Split<T>(List<T> colors, int size)
        {
            var list = new List<List<T>>();

            for (var i = 0; i < colors.Count; i += size)
                list.Add(colors.GetRange(i, Math.Min(size, colors.Count - i)));

            return list;
        }

        public void LoadColors(IEnumerable<IColor> colors)
        {
            var differentColumns = Split(colors.ToList(), ColumnsCount);
            ItemsSource = differentColumns;
        }

        private IColor SelectedColor => _colorSelector.SelectedColor;

        private void SetSelectedItem(ColorCellItem item)
        {
            // Unmarks the previous item so that only one highlight remains.
            _lastItem?.SetSelected(false);

            _lastItem = item;
            _lastItem.SetSelected(true);
        }

        // href: too-lazy-to-scroll
        public void SelectItemIfNeeded(ColorCellItem item)
        {
            if (item.Color == null)
                return;

            // Matches by Id, so a different IColor instance with the same Id still counts as
            // selected.
            if (SelectedColor?.Id == item.Color.Id)
                SetSelectedItem(item);
        }

        public void OnColorSelected(ColorCellItem item)
        {
            // When the selector refuses, the tap neither moves the highlight nor sends a color.
            if (!_colorSelector.CanUpdateColor())
                return;

            SetSelectedItem(item);
            _colorSelector.SelectColor(item.Color);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // For example, 360 wide with 3 columns gives 360 / 3 / 1.2 = 100; the int cast drops
            // any fraction.
            if (width > -1 && height > -1)
                RowHeight = (int)(Width / ColumnsCount / 1.2);
        }
    }
}
