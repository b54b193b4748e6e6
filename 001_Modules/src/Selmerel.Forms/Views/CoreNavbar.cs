/*
 * A header grid holding a logo, the app name, a shared app toolbar, five per-tab toolbars and a
 * bottom progress bar for layers broadcasting. The tab toolbars all share one cell and only one is
 * shown at a time. Tabs fill their toolbar by index and switch with ActivateTabToolbar. Broadcast
 * progress arrives through INavigationLayersBroadcastElement.OnMessage and the warning flag
 * through the static SetLayersBroadcastingWarning. Both feed Refresh, which picks which broadcast
 * button to show.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CoreNavbar : Grid, INavigationLayersBroadcastElement
    {
        private readonly ProgressBar _progress;
        private readonly StackLayout _appToolbar;
        private readonly StackLayout[] _tabToolbars;
        private readonly ToolbarButton _broadcastStartButton;
        private readonly ToolbarButton _broadcastStopButton;
        /// <summary>
        /// Set only through SetLayersBroadcastingWarning; together with the progress bar's
        /// visibility, it decides whether the start button shows.
        /// </summary>
        private bool _broadcastingWarning;

        public CoreNavbar()
        {
            BackgroundColor = SelmerelColors.DefaultBackgroundColor;
            // Five slots, indices 0 to 4, filled by the loop below; a larger or negative index
            // passed to the public toolbar methods throws IndexOutOfRangeException.
            _tabToolbars = new StackLayout[5];
            ColumnSpacing = 0;
            RowSpacing = 0;

            // The three rows sum to Header: a spacing row, the content row and a spacing row. If
            // Spacing were 10 and Header 60, each outer row would be 15 and the middle 30.
            var spacing = SelmerelSizes.Spacing * 1.5;
            var height = SelmerelSizes.Header - (2 * spacing);

            RowDefinitions = new RowDefinitionCollection()
            {
                new RowDefinition { Height = new GridLength(spacing) },
                new RowDefinition { Height = new GridLength(height) },
                new RowDefinition { Height = new GridLength(spacing) },
            };

            // Columns: a Header-wide logo, the auto-sized app name, a star filler, the app
            // toolbar, the tab toolbar and a trailing Header-wide column.
            ColumnDefinitions = new ColumnDefinitionCollection()
            {
                new ColumnDefinition { Width = new GridLength(SelmerelSizes.Header) },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = new GridLength(SelmerelSizes.Header) }
            };

            var logo = new Image()
            {
                Source = ResourceHelper.GetImageSource("toolbar_logo.png"),
                Aspect = Aspect.AspectFit
            };
            this.Children_Add(logo, 0, 0);
            Grid.SetRowSpan(logo, 3);

            var appName = new SelmerelLabel
            {
                Text = Xamarin.Essentials.AppInfo.AppName,
                FontAttributes = FontAttributes.Bold,
                VerticalOptions = LayoutOptions.Center
            };
            this.Children_Add(appName, 1, 0);
            Grid.SetRowSpan(appName, 3);

            _appToolbar = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            this.Children_Add(_appToolbar, 3, 0);
            Grid.SetRowSpan(_appToolbar, 3);

            // All five toolbars go into column 4 and overlap; they start hidden so that only the
            // one chosen by ActivateTabToolbar appears.
            for (var i = 0; i <= 4; i++)
            {
                var tabToolbar = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, IsVisible = false };
                this.Children_Add(tabToolbar, 4, 0);
                Grid.SetRowSpan(tabToolbar, 3);
                _tabToolbars[i] = tabToolbar;
            }

            _progress = new ProgressBar
            {
                VerticalOptions = LayoutOptions.End,
                Progress = 1,
                IsVisible = false
            };
            // The progress bar sits in the bottom spacing row across all six columns, starting
            // full and hidden.
            this.Children_Add(_progress, 0, 2);
            Grid.SetColumnSpan(_progress, 6);

            // Covers the logo and app name cells and, being added after them, lies above them in
            // the grid's child order.
            var border = new BoxView();
            this.Children_Add(border, 0, 0);
            Grid.SetColumnSpan(border, 3);
            Grid.SetRowSpan(border, 3);

            _broadcastStartButton = new ToolbarButton("ic_action_refresh.png", false);
            _broadcastStopButton = new ToolbarButton("ic_action_cancel.png", false);
            AddAppToolbarButtons(new[] { _broadcastStartButton, _broadcastStopButton });
            _broadcastStartButton.Clicked += StartLayersBroadcast;
            _broadcastStopButton.Clicked += StopLayersBroadcast;

            // With the warning off and progress hidden, both broadcast buttons start hidden.
            Refresh();
        }

        private void AddAppToolbarButtons(IEnumerable<SelmerelImageButton> buttons)
        {
            foreach (var button in buttons)
                _appToolbar.Children.Add(button);
        }

        /// <summary>
        /// Together with AddTabToolbarButtons, this lets a tab replace its toolbar contents.
        /// </summary>
        public void ClearToolbar(int index)
        {
            _tabToolbars[index].Children.Clear();
        }

        public void AddTabToolbarButtons(int index, IEnumerable<SelmerelImageButton> buttons)
        {
            var toolbar = _tabToolbars[index];
            foreach (var button in buttons)
                toolbar.Children.Add(button);
        }

        /// <summary>
        /// Hides every visible toolbar before showing the requested one, so at most one tab toolbar
        /// is visible. The active index may be passed again.
        /// </summary>
        public void ActivateTabToolbar(int index)
        {
            foreach (var tabToolbar in _tabToolbars)
            {
                if (tabToolbar.IsVisible)
                    tabToolbar.IsVisible = false;
            }

            _tabToolbars[index].IsVisible = true;
        }

        private void Refresh()
        {
            // The start button needs the warning on and no broadcast in progress, while the stop
            // button follows the progress bar, so the two never show together.
            _broadcastStartButton.IsVisible = _broadcastingWarning && !_progress.IsVisible;
            _broadcastStopButton.IsVisible = _progress.IsVisible;
        }

        /// <summary>
        /// Does nothing when no navbar is found in navigation.
        /// </summary>
        public static void SetLayersBroadcastingWarning(bool enabled)
        {
            var navbar = SelmerelNavigation.Current.FindFirst<CoreNavbar>();
            if (navbar == null)
                return;

            navbar._broadcastingWarning = enabled;
            navbar.Refresh();
        }

        private void StartLayersBroadcast()
        {
            LayersBroadcastStarter.StartNow();
        }

        private void StopLayersBroadcast()
        {
            LayersBroadcastStarter.Stop();
        }

        /// <summary>
        /// The progress value is a percentage. At 40, the bar is visible at 0.4 and the stop button
        /// shows; at 100 or more, the bar hides and the start button returns if the warning is on.
        /// </summary>
        void INavigationLayersBroadcastElement.OnMessage(int progress)
        {
            _progress.IsVisible = progress < 100;
            _progress.Progress = 0.01 * progress;
            Refresh();
        }
    }
}
