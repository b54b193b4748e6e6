/*
 * Shows a grid of program tiles with an optional header that names the visible page or pages and
 * opens a page search. The header is built in GetHeaderView. Each RenderData call records the grid
 * index and, when a header exists, Refresh maps it to one or two stored page indexes and fills the
 * labels from DataService. With small tiles, one grid index covers two stored pages shown side by
 * side; otherwise it covers one. Tapping a name opens a rename popup, saves the page back through
 * DataService and refreshes the header.
 */
using Selmerel.UI.Forms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ProgramTileGridPage : TileGridPage<IProgram, ProgramTileView>
    {
        private TileLabel _name1;
        private TileLabel _name2;
        private BoxView _separator;
        /// <summary>
        /// Stored page indexes for the left and right labels, recomputed by Refresh from _index.
        /// </summary>
        private int _firstIndex;
        private int _secondIndex;
        private Grid _headerLayout;
        private int _index;

        /// <summary>
        /// The header is shown only when the name_pages preference is set.
        /// </summary>
        public ProgramTileGridPage() => HasHeader = SelmerelPref.name_pages;

        protected override View GetHeaderView()
        {
            // Five columns: a leading column as wide as the button column, the left name, a 2-unit
            // separator, the right name, and the search button. Refresh collapses column 3 in
            // single-name mode.
            _headerLayout = new Grid
            {
                HeightRequest = SelmerelSizes.StandardHeight,
                ColumnSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = SelmerelSizes.StandardHeight },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = 2 },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = SelmerelSizes.StandardHeight },
                },
            };

            _name1 = new TileLabel
            {
                AutomationId = "program_page_name_1",
                Padding = new Thickness(5, 0),
            };
            // The lambda reads _firstIndex when it is tapped, not when it is attached, so it
            // targets the page set by the latest Refresh.
            _name1.Clicked += () => EditPageName(_firstIndex);

            _name2 = new TileLabel
            {
                AutomationId = "program_page_name_2",
                Padding = new Thickness(5, 0),
            };
            _name2.Clicked += () => EditPageName(_secondIndex);

            var button = new SelmerelImageButton
            {
                HeightRequest = SelmerelSizes.StandardHeight,
                AutomationId = "programs_search_button",
                Source = ResourceHelper.GetImageSource("search_icon.png"),
            };
            button.Clicked += SearchHandler;

            _separator = new BoxView
            {
                WidthRequest = 2,
                Color = SelmerelColors.AccentColor,
                Margin = new Thickness(0, 5),
            };

            _headerLayout.Children.Add(_name1, 0, 0);
            // The left name spans columns 0 and 1, so it also covers the leading column.
            Grid.SetColumnSpan(_name1, 2);
            _headerLayout.Children.Add(_separator, 2, 0);
            _headerLayout.Children.Add(_name2, 3, 0);
            _headerLayout.Children.Add(button, 4, 0);

            return _headerLayout;
        }

        private async void SearchHandler()
        {
            var popup = new SearchProgramPagePopup();
            await SelmerelNavigation.Current.ShowPopup(popup);
        }

        public override void RenderData(IEnumerable<IProgram> data, int index, bool isArrange = false)
        {
            base.RenderData(data, index, isArrange);
            _index = index;
            // Refresh writes to _name1, _name2, _separator and _headerLayout, which only
            // GetHeaderView assigns, so it is skipped when _headerView is null.
            if (_headerView != null)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            // Example: grid index 3 with small tiles gives pages 6 and 7. Without small tiles it
            // gives page 3, and the right label is hidden.
            _firstIndex = _index;
            if (SelmerelPref.small_tiles)
            {
                _firstIndex *= 2;
            }

            _secondIndex = _firstIndex + 1;
            _name1.Text = GetPageName(_firstIndex);
            if (SelmerelPref.small_tiles)
            {
                _name2.Text = GetPageName(_secondIndex);
                _name2.IsVisible = true;
                _separator.IsVisible = true;
                _headerLayout.ColumnDefinitions[3].Width = GridLength.Star;
                _name1.Padding = new Thickness(5, 0);
            }
            else
            {
                _separator.IsVisible = false;
                _name2.IsVisible = false;
                _headerLayout.ColumnDefinitions[3].Width = 0;
                // In single-name mode the left name gets a left padding of StandardHeight, the
                // same width as columns 0 and 4.
                _name1.Padding = new Thickness(SelmerelSizes.StandardHeight, 0, 5, 0);
            }
        }

        private string GetPageName(int index)
        {
            var page = DataService.Instance.GetProgramPage(index);
            if (page == null)
            {
                // A missing page breaks into an attached debugger, and the label then gets a null
                // text.
                Debugger.Break();
            }

            return page?.Name;
        }

        private async void EditPageName(int index)
        {
            var page = DataService.Instance.GetProgramPage(index);
            if (page == null)
            {
                Debugger.Break();
                return;
            }

            var popup = new TextEntryPopup(true, false)
            {
                Title = "Change Page Name",
                Text = page.Name,
            };

            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            // Any result other than OK leaves the name unchanged.
            if (result != PopupResult.OK)
            {
                return;
            }

            page.Name = popup.Text;
            // Only the edited page is written back. Refresh then reloads both labels from
            // DataService.
            DataService.Instance.InsertOrUpdateProgramPages(new List<ITileGridPage> { page }, false);
            Refresh();
        }

        /// <summary>
        /// A label that turns a tap into a parameterless Clicked event. It is single-line,
        /// tail-truncated and centred.
        /// </summary>
        private class TileLabel : SelmerelLabel
        {
            public event Action Clicked;

            public TileLabel()
            {
                VerticalTextAlignment = TextAlignment.Center;
                FontAttributes = FontAttributes.Bold;
                HeightRequest = SelmerelSizes.StandardHeight;
                MaxLines = 1;
                LineBreakMode = LineBreakMode.TailTruncation;
                HorizontalTextAlignment = TextAlignment.Center;
                BackgroundColor = Colors.Transparent;
                VerticalOptions = LayoutOptions.Center;

                var gesture = new TapGestureRecognizer();
                gesture.Tapped += OnTappedHandler;
                GestureRecognizers.Add(gesture);
            }

            private void OnTappedHandler(object sender, EventArgs e) => Clicked?.Invoke();
        }
    }
}
