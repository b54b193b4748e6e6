/*
 * Builds one carousel page of program tiles plus an optional header that shows the stored page
 * name, or two names side by side when small tiles put two stored pages on one view page. Tapping
 * a name opens a popup to rename that stored page and saves it through DataService, and a search
 * button opens a program page search popup. The header reads the page index passed to RenderData,
 * so names refresh each time the page is rendered.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ProgramTileGridPage : TileGridPage<IProgram, ProgramTileView>
    {
        /// <summary>
        /// Single-line header label with tail-truncated, centered white text on a transparent
        /// background.
        /// </summary>
        private class Label : TouchLabel
        {
            public Label()
            {
                MaxLines = 1;
                LineBreakMode = LineBreakMode.TailTruncation;
                HorizontalTextAlignment = TextAlignment.Center;
                FontSize = App.Sizes.Micro;
                BackgroundColor = Color.Transparent;
                InactiveColor = Color.Transparent;
                TextColor = Color.White;
                VerticalOptions = LayoutOptions.Center;
            }
        }

        private Label _name1;
        private Label _name2;
        private BoxView _separator;

        /// <summary>
        /// Stored page indexes shown by the two labels, recomputed on every Refresh.
        /// </summary>
        private int _firstIndex;
        private int _secondIndex;

        private Grid _headerLayout;

        private int _index;

        public ProgramTileGridPage()
        {
            // The header is shown only when the NamePages preference is on, read once when the
            // page is built.
            HasHeader = SelmerelPref.NamePages;
        }

        protected override View GetHeaderView()
        {
            // Five columns: a square spacer, the first name, a 2-wide separator, the second name,
            // and a square search button.
            _headerLayout = new Grid
            {
                ColumnSpacing = 0,
                HeightRequest = App.Sizes.StandardHeight,
                ColumnDefinitions =
                    new ColumnDefinitionCollection
                    {
                        new ColumnDefinition {Width = App.Sizes.StandardHeight},
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = 2},
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = App.Sizes.StandardHeight}
                    }
            };

            _name1 = new Label
            {
                Padding = new Thickness(5, 0)
            };
            // The handler reads the field when clicked, so it always edits the index set by the
            // latest Refresh.
            _name1.Clicked += () => EditPageName(_firstIndex);

            _name2 = new Label
            {
                Padding = new Thickness(5, 0)
            };
            _name2.Clicked += () => EditPageName(_secondIndex);

            var searchButton = new SelmerelImageButton {Source = ResourceHelper.GetImageSource("search_icon.png")};
            searchButton.Clicked += SearchHandler;

            _separator = new BoxView {WidthRequest = 2, Color = App.Colors.AccentColor, Margin = new Thickness(0, 5)};

            _headerLayout.Children.Add(_name1, 0, 0);
            _headerLayout.Children.Add(_name2, 3, 0);
            _headerLayout.Children.Add(_separator, 2, 0);
            _headerLayout.Children.Add(searchButton, 4, 0);

            // The first name spans the spacer column too, so it can use that space when no left
            // padding is set.
            Grid.SetColumnSpan(_name1, 2);

            return _headerLayout;
        }

        private async void SearchHandler()
        {
            var popup = new SearchProgramPagePopup();

            await popup.Show(App.CurrentPage);
        }

        public override void RenderData(IEnumerable<IProgram> data, int index, bool isArrange = false)
        {
            base.RenderData(data, index, isArrange);
            _index = index;

            // The header is refreshed only once it has been built.
            if (_headerView != null)
                Refresh();
        }

        private void Refresh()
        {
            _firstIndex = _index;
            if (SelmerelPref.SmallTiles)
                _firstIndex *= 2;
            _secondIndex = _firstIndex + 1;

            _name1.Text = GetPageName(_firstIndex);

            if (SelmerelPref.SmallTiles)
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
                // With one name the second column collapses and the left padding matches the
                // search button's width so the name sits centered.
                _headerLayout.ColumnDefinitions[3].Width = 0;
                _name1.Padding = new Thickness(App.Sizes.StandardHeight, 0, 5, 0);
            }
        }

        private string GetPageName(int index)
        {
            var page = DataService.Instance.GetProgramPage(index);

            // A missing page breaks into an attached debugger and the label gets a null name.
            if (page == null)
                Debugger.Break();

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
            
            var popup = new TextEntryPopup(true)
            {
                Title = "Change Page Name",
                Text = page.Name
            };

            var result = await popup.Show(App.CurrentPage);

            // Only OK saves the new name; any other result leaves the page unchanged.
            if (result != PopupResult.OK)
                return;

            page.Name = popup.Text;
            DataService.Instance.InsertOrUpdateProgramPages(new[] { page });

            // Redraws the header so the saved name shows at once.
            Refresh();
        }
    }
}
