/*
 * Browses colors grouped into gel-type lists. A button at the top left picks the list, a search
 * entry at the top right filters by name, and a ColorCollectionView spanning both columns below
 * shows the result. Every change goes through LoadColors, which orders, filters and reloads the
 * whole collection: picking a gel type, typing, or toggling the sort. The chosen list is kept as
 * an index into the lists passed to the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ColorIndexSheet : Grid, ISortableSheet, IColorSelectorSheet
    {
        /// <summary>
        /// Index into _indexedColors. The constructor selects 0, so at least one list is needed.
        /// </summary>
        private int _selectedGelTypeIndex;

        private readonly IReadOnlyList<IndexedColorList> _indexedColors;
        private readonly IColorSelector _colorSelector;
        private readonly TextButton _gelTypeButton;
        private readonly SelmerelEntry _search;
        public IColor LastSelectedColor => _colorSelector.SelectedColor;

        public bool IsSorted { get; private set; }

        private readonly ColorCollectionView _collectionView;

        public ColorIndexSheet(IColorSelector colorSelector, IReadOnlyList<IndexedColorList> indexedColors)
        {
            _indexedColors = indexedColors;
            _colorSelector = colorSelector;

            BackgroundColor = Color.Transparent;

            RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = App.Sizes.StandardHeight },
                new RowDefinition { Height = GridLength.Star },
            };

            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            };

            // "..." is replaced at once by the first list's name through SelectGelTypeIndex.
            _gelTypeButton = new TextButton
            {
                Command = new Command(GelTypeButtonHandler),
                Text = "..."
            };

            _search = new SelmerelEntry();
            _search.TextChanged += SearchTextChangedHandler;

            _collectionView = new ColorCollectionView(colorSelector, false);

            // Must come after _search and _collectionView exist, because LoadColors uses both.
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

        private void GelTypeButtonHandler() // href: color-indexes
        {
            var buttons = new StackLayout();

            var popup = new SelmerelPopup
            {
                Title = Localization.Current.color_choose_gel_type
            };

            // Each button's Tag holds its list index, so one shared handler knows which list was
            // picked.
            for (var i = 0; i < _indexedColors.Count; i++)
            {
                var indexedColors = _indexedColors[i];
                var button = new TextButton
                {
                    Text = indexedColors.Name,
                    Tag = i
                };
                button.Clicked += (sender, e) =>
                {
                    var index = (int)((TextButton)sender).Tag;
                    SelectGelTypeIndex(index);
                    popup.Close();
                };
                buttons.Children.Add(button);
            }

            popup.Content = buttons;

            popup.Show(App.CurrentPage);
        }

        private void SelectGelTypeIndex(int index)
        {
            _selectedGelTypeIndex = index;
            _gelTypeButton.Text = _indexedColors[_selectedGelTypeIndex].Name;
            LoadColors();
        }

        private void LoadColors()
        {
            // IsSorted switches the order between IndexColor and IndexNum.
            IEnumerable<IColor> collection = _indexedColors[_selectedGelTypeIndex].Colors.OrderBy(x => IsSorted ? x.IndexColor : x.IndexNum);

            var search = _search.Text;
            // A case-insensitive substring match; for example, "red" matches "Deep Red".
            if (!string.IsNullOrEmpty(search))
            {
                search = search.ToLower();
                collection = collection.Where(c => c.Name.ToLower().Contains(search));
            }

            // Materializes the result so the ordering and filtering run once before the collection
            // splits it into rows.
            collection = collection.ToList();

            _collectionView.LoadColors(collection);
        }

        public void Sort()
        {
            // Each call flips the order and reloads.
            IsSorted = !IsSorted;
            LoadColors();
        }

        public void UpdateCurrentColor()
        {
        }
    }
}
