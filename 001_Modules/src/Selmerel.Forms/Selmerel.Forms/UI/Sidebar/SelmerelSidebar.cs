/*
 * Builds the app's sidebar: a header row in which the version label and the logo share one grid
 * cell, above a scrolling SidebarContainer that holds the section views. Showing the sidebar, an
 * online-status message or a data message each end in the container updating its views. Tapping
 * the logo can switch the app to the exhibition player on iOS.
 */
using System.Threading.Tasks;
using Selmerel.Core;
using JaldaLin.Pages;
using JaldaLin.Utilities;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelSidebar : Sidebar, INavigationOnlineElement, INavigationDataElement
    {
        private readonly SidebarContainer _container;

        public SelmerelSidebar(Grid parent)
            : base(parent)
        {
            Padding = new Thickness(0, 0, 0, 0);
            var sidebarContent = new Grid();
            sidebarContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            sidebarContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            
            var label = new SelmerelLabel
            {
                FontAttributes = FontAttributes.Bold,
                Opacity = 0.4,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = SelmerelSizes.Spacing
            };
            // The label and the logo below are both placed in row 0, column 0, so they overlap;
            // the auto-height row sizes to the taller of the two.
            sidebarContent.Children.Add(label, 0, 0);

            var multiTapGestureRecognizer = new MultiTapGestureRecognizer(OnLogoTapHandler, 10);

            var image = new Image
            {
                GestureRecognizers = { multiTapGestureRecognizer },
                Source = ResourceHelper.GetImageSource("logo_with_name.png"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = SelmerelSizes.SidebarSelmerelLogo
            };
            sidebarContent.Children.Add(image, 0, 0);  
            
            _container = new SidebarContainer();
            var scrollView = new ScrollView
            {
                Padding = new Thickness(SelmerelSizes.Spacing),
                BackgroundColor = SelmerelColors.SidebarBackgroundColor,
                Content = _container
            };

            // Row 1 is star-sized, so the scroll view takes all the height left below the header.
            sidebarContent.Children.Add(scrollView, 0, 1);
            
            Content = sidebarContent;
            label.Text = AppInfo.GetAppVersionString(true);
        }

        /// <summary>
        /// Runs only on iOS; the player starts only after the user confirms, and Cancel leaves the
        /// app unchanged.
        /// </summary>
        private static async void OnLogoTapHandler()
        {
            if (SystemInfo.Current.IsIOS)
            {
                var message = LocalizationTodo.TODO("You are about to activate the Selmerel Exhibition Player. This is non-reversible. Once the Exhibition Player has been activated, you must uninstall and re-install the JaldaLin in order to use the App to control lights. Press OK to confirm if you wish to proceed.");
                var result = await SelmerelNavigation.Current.CreateAlert().SetTitle(Localization.Current.general_jaldalin)
                    .SetMessage(message).DisplayConfirmationOkCancel();
                if (!result) return;
                
                AppNavigation.Current.StartPlayer();
            }
        }

        /// <summary>
        /// This is async void, so the base Sidebar carries on without waiting; on Android the
        /// container's shown handler and the open-tracking event run about 100 ms later.
        /// </summary>
        protected override async void OnShown()
        {
            base.OnShown();

            // This addition was made to fix a problem with flickering animation in Android when navigating back to the app

            if (SystemInfo.Current.IsAndroid)
            {
                await Task.Delay(100);
            }

            _container.OnSidebarShown();
            Tiamat.Track(Tiamat.Events.SidebarOpen);
        }

        public void Refresh()
        {
            _container?.RefreshViews();
        }

        /// <summary>
        /// The online flag is ignored; any online-state change triggers a full refresh.
        /// </summary>
        void INavigationOnlineElement.OnMessage(bool online)
        {
            Refresh();
        }

        void INavigationDataElement.OnMessage()
        {
            Refresh();
        }
    }
}
