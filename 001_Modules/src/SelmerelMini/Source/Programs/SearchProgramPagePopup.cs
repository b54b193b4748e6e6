/*
 * Lets the user jump to a program page by picking it from a list filtered by name. The constructor
 * loads the stored pages into _pages, binds the list to them and wires up the search entry. Typing
 * is throttled and then replaces the list's source with a filtered copy. Tapping a row stores that
 * page's position as the current page, notifies the programs tab and closes the popup.
 */
using Selmerel.UI.Forms;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SearchProgramPagePopup : EntryPopup
    {
        private readonly SelmerelEntry _searchEntry;
        private readonly ListView _listView;
        private readonly List<ITileGridPage> _pages;
        /// <summary>
        /// Throttle token source, passed by reference to Throttling.Run on each text change.
        /// </summary>
        private CancellationTokenSource _cts;

        public SearchProgramPagePopup()
        {
            Title = "Jump To";
            _cts = new CancellationTokenSource();
            _pages = new List<ITileGridPage>();

            // Runs before the list view is built, so ItemsSource is bound to an already filled
            // _pages.
            LoadData();

            // One recognizer is shared by every row label; the handler tells the rows apart by the
            // sender.
            var tap = new TapGestureRecognizer();
            tap.Tapped += OnViewTappedHandler;

            var template = new DataTemplate(() =>
            {
                var label = new SelmerelLabel
                {
                    GestureRecognizers = { tap },
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold,
                };
                label.SetBinding(Label.TextProperty, "Name");
                return new ViewCell
                {
                    AutomationId = "program_search_item",
                    View = label,
                };
            });

            _listView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Colors.Transparent,
                HasUnevenRows = false,
                RowHeight = (int)SelmerelSizes.StandardHeight,
                SeparatorColor = Colors.Transparent,
                ItemTemplate = template,
                ItemsSource = _pages,
                SeparatorVisibility = SeparatorVisibility.None,
                Margin = 5,
            };

            // The list row is five times the height of the entry row.
            var grid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = SelmerelSizes.StandardHeight },
                    new RowDefinition { Height = SelmerelSizes.StandardHeight * 5 },
                },
            };

            _searchEntry = AddEntry(new SelmerelEntry());
            _searchEntry.TextChanged += SearchTextChanged;

            grid.Children.Add(_searchEntry, 0, 0);
            grid.Children.Add(_listView, 0, 1);

            AddCancelButton((s, e) => Close());

            Content = grid;
        }

        private void OnViewTappedHandler(object sender, EventArgs e)
        {
            if (sender is SelmerelLabel label)
            {
                if (label.BindingContext is ITileGridPage page)
                {
                    // Uses the page's own Position, because a row's index in the list changes once
                    // filtering is applied.
                    SelmerelPref.programs_current_page = page.Position;
                    SelmerelNavigation.Current.FindFirst<ProgramsTab>().OnMessage();
                }
            }

            // Closes in every case, even when the tapped row has no page binding.
            Close();
        }

        private void LoadData()
        {
            // Reads pages 0 through programs_page_count - 1 and leaves out any index with no
            // stored page.
            for (var i = 0; i < SelmerelPref.programs_page_count; i++)
            {
                var page = DataService.Instance.GetProgramPage(i);
                if (page == null)
                {
                    Debugger.Break();
                    continue;
                }

                _pages.Add(page);
            }
        }

        private void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Each text change goes through Throttling.Run with a value of 500, with Search as the
            // callback.
            Throttling.Run(500, ref _cts, Search);
        }

        private void Search()
        {
            var pages = SearchPages(_searchEntry.Text);
            // Assigns a new list each time, so _pages itself is never filtered.
            _listView.ItemsSource = pages;
        }

        private IEnumerable<ITileGridPage> SearchPages(string query)
        {
            // A blank or whitespace query returns all pages. Otherwise it does a case-insensitive
            // substring match on Name, so "red" matches both "Reds" and "Bored".
            var result = string.IsNullOrWhiteSpace(query)
                ? _pages.ToList()
                : _pages.Where(x => x.Name.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0).ToList();

            return result;
        }
    }
}
