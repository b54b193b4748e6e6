/*
 * Fills the base sidebar with a version line, a logo and a white scroll area. The scroll area
 * holds an empty label until the first OnShown, which builds the SidebarContainer once. After
 * that, each show tells the container the sidebar opened. StartDiscovery and Refresh forward to
 * that container.
 */
using Xamarin.Forms;

using System.Threading.Tasks;

namespace JaldaLin {
    public class SelmerelSidebar : Sidebar {
        private readonly CustomScrollView _scroll;
        private readonly Label _versionLabel;

        private SidebarContainer _container;

        public SelmerelSidebar(Grid parent) : base(parent) {
            Padding = new Thickness(0, 0, 0, 0);

            // The version label and the logo both go into the auto-height first row and overlap,
            // the label at the start and the logo centered; the scroll area fills the second row.
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            _versionLabel = new SelmerelLabel {
                TextColor = Color.White,
                FontSize = App.Sizes.Micro,
                FontAttributes = FontAttributes.Bold,
                Opacity = .4,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = App.Sizes.Spacing
            };
            grid.Children.Add(_versionLabel);

            Image selmerelLogo = new Image {
                Source = ResourceHelper.GetImageSource("logo_with_name.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = App.Sizes.SidebarSelmerelLogo,
            };
            grid.Children.Add(selmerelLogo);

            SelmerelLabel label = new SelmerelLabel {
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            _scroll = new CustomScrollView {
                Content = label,
                BackgroundColor = Color.White,
                Padding = new Thickness(App.Sizes.Spacing)
            };
            grid.Children.Add(_scroll, 0, 1);

            Content = grid;
            _versionLabel.Text = AppVersion.GetAppVersionString(true);
        }

        /// <summary>
        /// The sidebar must have been shown once first, since the container is only created in
        /// OnShown.
        /// </summary>
        public void StartDiscovery() {
            _container.StartDiscovery();
        }

        protected override async void OnShown() {
            base.OnShown();

            if (_container == null) {
                // On Android, the container is created 100 milliseconds after the sidebar appears.
                if (Device.RuntimePlatform == Device.Android) {
                    await Task.Delay(100);
                }
                _container = new SidebarContainer();
                _scroll.Content = _container;
            }

            _container.OnSidebarShown();
        }

        /// <summary>
        /// Does nothing before the container exists.
        /// </summary>
        public void Refresh() => _container?.RefreshViews();
    }
}
