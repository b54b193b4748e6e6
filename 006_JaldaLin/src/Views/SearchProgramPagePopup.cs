/*
 * Shows a popup that lists program pages by name, lets the user filter them with a search box and
 * jumps to the page that is tapped. The constructor loads every page from DataService once and
 * builds the list from that snapshot. Text changes go through a throttle before Search replaces
 * the list's items with a filtered copy. Tapping a row sets the core page's current program page
 * and closes the popup.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SearchProgramPagePopup : SelmerelPopup
    {
        private readonly SelmerelEntry _searchEntry;
        private readonly ListView _listView;
        private readonly List<ITileGridPage> _pages;

        private CancellationTokenSource _cts;

        public SearchProgramPagePopup()
        {
            // Captured so the cancel button's handler can close this popup.
            var page = this;

            Title = "Jump To";

            // Created before any typing can happen, because SearchTextChanged passes it to the
            // throttle.
            _cts = new CancellationTokenSource();

            _pages = new List<ITileGridPage>();
            // _pages is filled before the list is built, so it already holds the pages when it
            // becomes the first ItemsSource.
            LoadData();

            var template = new DataTemplate(() =>
            {
                var name = new SelmerelLabel
                {
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = App.Colors.WhiteTextColor,
                    FontAttributes = FontAttributes.Bold
                };

                // Each row shows only the page's Name.
                name.SetBinding(Label.TextProperty, "Name");

                return new ViewCell
                {
                    View = name
                };
            });

            // RecycleElement reuses cells as rows scroll. The fixed RowHeight matches the search
            // row, so the list row shows five pages at a time.
            _listView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = false,
                RowHeight = (int)App.Sizes.StandardHeight,
                BackgroundColor = Color.Transparent,
                SeparatorColor = Color.Transparent,
                ItemTemplate = template,
                ItemsSource = _pages,
                SeparatorVisibility = SeparatorVisibility.None,
                Margin = 5,
            };


            _listView.ItemTapped += PageTappedHandler;

            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = App.Sizes.StandardHeight },
                    new RowDefinition { Height = App.Sizes.StandardHeight * 5 }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = App.Sizes.StandardHeight },
                },
            };

            _searchEntry = new SelmerelEntry
            {
                Margin = new Thickness(7, 0, 0, 0),
                IsBorderVisible = false,
            };

            // An input-transparent entry spans both columns behind the borderless search entry and
            // button, so it draws one frame around them without taking taps.
            var entryContainer = new SelmerelEntry
            {
                InputTransparent = true,
            };

            _searchEntry.TextChanged += SearchTextChanged;

            var searchButton = new SelmerelImageButton()
            {
                Margin = 2,
                Opacity = 0.8,
                InactiveColor = Color.Transparent,
                ActiveColor = Color.Transparent,
                Source = ResourceHelper.GetImageSource("search_icon.png"),
            };

            // Focus is requested on the main thread, which moves the cursor into the search entry.
            searchButton.Clicked += () =>
            {
                Device.InvokeOnMainThreadAsync(_searchEntry.Focus);
            };

            // The frame is added first so that it sits beneath the entry and button added after it
            // in the same cell.
            grid.Children.Add(entryContainer, 0, 0);
            Grid.SetColumnSpan(entryContainer, 2);
            grid.Children.Add(_searchEntry, 0, 0);
            grid.Children.Add(searchButton, 1, 0);
            grid.Children.Add(_listView, 0, 1);
            Grid.SetColumnSpan(_listView, 2);

            AddButton(
                Localization.Current.general_cancel,
                (s, e) => page.Close()
            );

            Content = grid;
        }

        private void LoadData()
        {
            // One lookup per page index below ProgramsPageCount. A null page breaks into an
            // attached debugger and is then skipped, so _pages can hold fewer entries than the
            // count.
            for (var i = 0; i < SelmerelPref.ProgramsPageCount; i++)
            {
                var pageData = DataService.Instance.GetProgramPage(i);

                if (pageData == null)
                {
                    Debugger.Break();
                    continue;
                }

                _pages.Add(pageData);
            }
        }

        private void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Search is handed to Utils.Throttle with 500 and _cts passed by reference, rather
            // than being called on each keystroke.
            Utils.Throttle(500, ref _cts, Search);
        }

        private void Search()
        {
            IEnumerable<ITileGridPage> result = SearchPages(_searchEntry.Text);
            // The whole ItemsSource is replaced each time, so after a search the list shows the
            // returned copy, not _pages itself.
            _listView.ItemsSource = result;
        }

        private IEnumerable<ITileGridPage> SearchPages(string query)
        {
            // A blank or whitespace query returns a copy of all pages. Otherwise names are matched
            // as substrings, ordinally and ignoring case; for example, "lig" matches "Lights 2".
            if (string.IsNullOrWhiteSpace(query))
            {
                return _pages.ToList();
            }
            else
            {
                return _pages
                    .Where(x => x.Name.IndexOf(query, System.StringComparison.OrdinalIgnoreCase) >= 0)
                    .ToList();
            }
        }

        private void PageTappedHandler(object sender, ItemTappedEventArgs e)
        {
            // The page's Position selects the page. The popup closes even if the tapped item is
            // not a page.
            if (e.Item is ITileGridPage pageData)
            {
                App.Current.CorePage.SetCurrentProgramPage(pageData.Position);
            }

            Close();
        }
    }
}
