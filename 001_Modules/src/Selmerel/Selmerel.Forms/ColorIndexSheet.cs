/*
 * Lets the user browse one of several named color lists at a time. A button at the top opens a
 * popup to choose the list, an entry filters by name, and a ColorCollectionView below shows the
 * result. Every change of list, search text or sort order goes through LoadColors, which orders
 * and filters the chosen list and reloads the whole view.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ColorIndexSheet : Grid, ISortableSheet, IColorSelectorSheet
    {
        /// <summary>
        /// An index into _indexedColors. It starts at 0, so at least one list must be given.
        /// </summary>
        private int _selectedGelTypeIndex;

        private readonly IReadOnlyList<IndexedColorList> _indexedColors;
        private readonly IColorSelector _colorSelector;

        public IColor LastSelectedColor => _colorSelector.SelectedColor;

        private readonly TextButton _gelTypeButton;
        private readonly SelmerelEntry _search;

        /// <summary>
        /// Toggled by Sort. When true, colors are ordered by IndexColor; when false, by IndexNum.
        /// </summary>
        public bool IsSorted { get; private set; }

        private readonly ColorCollectionView _collectionView;

        public ColorIndexSheet(IColorSelector colorSelector, IReadOnlyList<IndexedColorList> indexedColors)
        {
            _indexedColors = indexedColors;
            _colorSelector = colorSelector;
            BackgroundColor = Colors.Transparent;
            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = (GridLength)SelmerelSizes.StandardHeight },
                new RowDefinition { Height = GridLength.Star }
            };

            ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition{Width = GridLength.Star},
                new ColumnDefinition{Width = GridLength.Star}
            };

            _gelTypeButton = new TextButton
            {
                Command = new Command(GelTypeButtonHandler),
                Text = "..."
            };

            _search = new SelmerelEntry();
            _search.TextChanged += SearchTextChangedHandler;

            _collectionView = new ColorCollectionView(colorSelector, false);

            // Must run after _search and _collectionView exist, since LoadColors reads the entry
            // text and fills the view.
            SelectGelTypeIndex(0);
            Children.Add(_gelTypeButton, 0, 0);
            Children.Add(_search, 1, 0);
            Children.Add(_collectionView, 0, 1);
            Grid.SetColumnSpan(_collectionView, 2);
        }

        private void SearchTextChangedHandler(object sender, TextChangedEventArgs e)
        {
            LoadColors();
        }

        private void GelTypeButtonHandler()
        {
            var layout = new StackLayout();
            var popup = new SelmerelPopup
            {
                Title = Localization.Current.color_choose_gel_type
            };
            // One button per list. Its index is stored in Tag and read back from sender when the
            // button is clicked.
            for (int column = 0; column < _indexedColors.Count; column++)
            {
                var indexedColors = _indexedColors[column];
                var button = new TextButton
                {
                    Text = indexedColors.Name,
                    Tag = column
                };
                button.Clicked += (sender, e) =>
                {
                    var num = (int)((TextButton)sender).Tag;
                    SelectGelTypeIndex(num);
                    // Choosing a list reloads the colors and then closes the popup.
                    popup.Close();
                };
                layout.Children.Add(button);
            }

            popup.Content = layout;
            SelmerelNavigation.Current.ShowPopup(popup);
        }

        private void SelectGelTypeIndex(int index)
        {
            _selectedGelTypeIndex = index;
            _gelTypeButton.Text = _indexedColors[_selectedGelTypeIndex].Name;
            LoadColors();
        }

        private void LoadColors()
        {
            // OrderBy is stable, so colors with equal keys keep their order within the list.
            IEnumerable<IColor> colors = _indexedColors[_selectedGelTypeIndex].Colors.OrderBy(x => IsSorted ? x.IndexColor : x.IndexNum);

            var search = _search.Text;
            if (!string.IsNullOrEmpty(search))
            {
                // A case-insensitive substring match, made by lowering both sides: the search
                // "Red" keeps a color named "Dark red".
                search = search.ToLower();
                colors = colors.Where(c => c.Name.ToLower().Contains(search));
            }

            // Materialized here so that the query runs once, before the view enumerates it.
            colors = colors.ToList();
            _collectionView.LoadColors(colors);
        }

        public void Sort()
        {
            // Each call flips the order, so two calls bring back the original order.
            IsSorted = !IsSorted;
            LoadColors();
        }

        public void UpdateCurrentColor() {}
    }
}
