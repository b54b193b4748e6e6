/*
 * Standard page frame: a two-row grid with the navigation bar on top and content below, either
 * inside a scroll view or placed directly. The base class's developer button spans both rows.
 * Setting Content swaps only the content and keeps the bar, scroll view and button. Each time the
 * page appears, it checks for a pending import before the base refresh of the developer button.
 */
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelPage : SelmerelBasePage
    {
        private readonly bool _scrollable;

        protected readonly CustomScrollView _mainScroll;
        protected readonly SelmerelNavigationBar _navigationBar;
        private readonly Grid _mainGrid;

        private View _content;

        /// <summary>
        /// Hides the base Content property. Subclasses set this one, while the base receives the
        /// grid in the constructor.
        /// </summary>
        protected View Content
        {
            get { return _content; }
            set
            {
                _content = value;

                // The children are copied with ToList because they are removed during the loop.
                // Anything other than the bar, the scroll view and the developer button counts as
                // old content.
                foreach (var child in _mainGrid.Children.ToList())
                {
                    if (child != _navigationBar && child != _mainScroll && child != DeveloperButton)
                    {
                        _mainGrid.Children.Remove(child);
                    }
                }

                // Scrollable pages only replace the scroll view's content and leave the grid
                // children as they are.
                if (_scrollable)
                {
                    _mainScroll.Content = value;
                }
                else
                {
                    _mainGrid.Children.Add(value, 0, 1);
                    // Newly added content would sit above the developer button, so the button is
                    // raised again.
                    RaiseReportButton(_mainGrid);
                }
            }
        }

        protected string Title
        {
            get { return _navigationBar.Title; }
            set { _navigationBar.Title = value; }
        }

        protected SelmerelPage(bool scrollable = true)
        {
            _scrollable = scrollable;
            BackgroundColor = App.Colors.DefaultBackgroundColor;
            // The platform's own bar is turned off; SelmerelNavigationBar takes its place in row
            // 0.
            NavigationPage.SetHasNavigationBar(this, false);

            _mainGrid = new Grid
            {
                RowSpacing = 0,
                BackgroundColor = Color.Black,
                RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition
                    {
                        Height = App.Sizes.Header
                    },
                    new RowDefinition
                    {
                        Height = GridLength.Star
                    }
                }
            };

            _navigationBar = new SelmerelNavigationBar();

            _mainGrid.Children.Add(_navigationBar, 0, 0);

            if (scrollable)
            {
                // Only scrollable pages get a scroll view; on other pages _mainScroll stays null.
                _mainScroll = new CustomScrollView();
                _mainGrid.Children.Add(_mainScroll, 0, 1);
            }

            base.Content = _mainGrid;

            // The button sits in row 0 and spans both rows, so it can lie over the header and the
            // content.
            CreateReportButton(button =>
            {
                _mainGrid.Children.Add(button, 0, 0);
                Grid.SetRowSpan(button,2);
            });
        }

        protected override void OnAppearing()
        {
            // Runs before base.OnAppearing, which updates the developer button.
            Importer.CheckForImport();
            base.OnAppearing();
        }
    }
}
