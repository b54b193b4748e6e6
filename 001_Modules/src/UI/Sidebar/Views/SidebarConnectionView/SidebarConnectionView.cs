using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Sidebar head: the connected bridge, managing bridges, the radio PIN and pairing lights.
    /// </summary>
    public class SidebarConnectionView : SidebarVerticalStackLayout, ISidebarView
    {
        private const string TAG = "SidebarConnectionView";

        private readonly SidebarDescriptionLabel _bridgeLabel;
        private readonly SidebarButton _radioPinButton;
        private readonly SidebarButton _pairButton;

        public SidebarConnectionView()
        {
            Padding = new Thickness(0, SelmerelSizes.Spacing);

            _bridgeLabel = new SidebarDescriptionLabel();
            Children.Add(_bridgeLabel);

            Children.Add(new SidebarButton
            {
                Text = Localization.Current.sidebar_manage_btbs,
                Command = new Command(ManageBridgesHandler)
            });

            _radioPinButton = new SidebarButton
            {
                Text = Localization.Current.sidebar_radio_pin,
                Command = new Command(RadioPinHandler)
            };
            Children.Add(_radioPinButton);

            _pairButton = new SidebarButton
            {
                Text = Localization.Current.sidebar_pair_with_lights,
                Command = new Command(PairHandler)
            };
            Children.Add(_pairButton);

            Refresh();
        }

        public void SidebarOpenedHandler()
        {
            Refresh();
        }

        public void Refresh()
        {
            var online = SystemInfo.Current.IsOnline;
            _bridgeLabel.Text = online ? BridgeData.Current.CurrentBridge?.Name : Localization.Current.sidebar_tap_to_connect;
            _radioPinButton.IsEnabled = online;
            _pairButton.IsEnabled = online;
        }

        private void ManageBridgesHandler()
        {
            Logger.Info(TAG, "manage bridges");
            SelmerelNavigation.Current.PushAsync(new ManageBridgesPage());
        }

        private async void RadioPinHandler()
        {
            if (AppModeHelper.CheckForOfflineMode()) return;

            await RadioPinHelper.ShowRadioPinPopup();
            Refresh();
        }

        private async void PairHandler()
        {
            if (AppModeHelper.CheckForOfflineMode()) return;

            await RadioPinHelper.ShowPairLightsPopup();
        }
    }
}
