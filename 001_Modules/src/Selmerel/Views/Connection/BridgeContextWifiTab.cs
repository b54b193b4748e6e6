using System;

namespace JaldaLin
{
    /// <summary>The bridge's Wi-Fi: its status, its access point and joining the network it knows.</summary>
    public class BridgeContextWifiTab : BridgeContextTab
    {
        const string TAG = "Connection/BridgeContextWifiTab";
        private readonly SelmerelLabel _status;
        private readonly SelmerelButton _enableButton;
        private readonly SelmerelButton _networkButton;

        public BridgeContextWifiTab(BridgeContextPopup2 popup, Bridge bridge)
            : base(popup, bridge, true)
        {
            if (Legacy)
            {
                return;
            }

            var grid = new ElementGrid(20, 4);
            grid.Padding = SelmerelSizes.Spacing;
            _status = new SelmerelLabel();
            grid.AddElementControls(0, new MyLabel("WiFi Status"), _status);
            _enableButton = new SelmerelButton();
            _enableButton.Clicked += EnableHandler;
            grid.AddElementControls(1, _enableButton);
            _networkButton = new SelmerelButton();
            _networkButton.Clicked += NetworkHandler;
            grid.AddElementControls(2, _networkButton);
            Content = grid;
        }

        public override void Refresh()
        {
            if (Legacy)
            {
                return;
            }
            var status = Bridge.Runtime.WifiStatus;
            var mode = status.GetConfiguredMode();
            Logger.Info(TAG, $"status:{status}", nameof(Refresh));
            _status.Text = status.sta_last_connection_error == wifi_sta_error_e.WIFI_OK ? $"{mode}" : $"{mode}, {status.sta_last_connection_error}";
            _enableButton.Text = mode == WifiMode.Off || mode == WifiMode.Offline ? "Enable WIFI" : "Disable WIFI";
            _networkButton.Text = mode.HasFlag(WifiMode.Connected) ? "Disconnect from WIFI" : "Connect to existing WIFI";
        }

        private async void EnableHandler(object sender, EventArgs e)
        {
            var mode = Bridge.Runtime.WifiStatus.GetConfiguredMode();
            await WifiSender.SendControlCommand(mode == WifiMode.Off || mode == WifiMode.Offline ? WifiMode.Ap : WifiMode.Offline);
            Refresh();
        }

        private async void NetworkHandler(object sender, EventArgs e)
        {
            if (Bridge.Runtime.WifiStatus.GetConfiguredMode().HasFlag(WifiMode.Connected))
            {
                await WifiSender.SendControlCommand(WifiMode.Ap);
            }
            else
            {
                await Wifi.ConfigureNetworkToConnect2(true);
            }
            Refresh();
        }
    }
}
