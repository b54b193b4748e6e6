/*
 * Builds a popup of actions for one bridge, with its buttons fixed at construction from the
 * bridge's capabilities and runtime state: Wi-Fi controls, manage, unpair, connect via, reset,
 * disconnect and done. When the bridge can use Wi-Fi and is Connected, a timer refreshes the Wi-Fi
 * status text and button captions every second on the main thread while the popup is shown. The
 * Wi-Fi actions send control commands through WifiSender. Several of them, when the bridge is
 * currently reached over Wi-Fi, stop the timer, cancel _cts, switch the connection method through
 * BridgeConnector and close the popup. OnAppearing creates the cancellation source and starts the
 * timer; OnDisappearing stops them and disposes both.
 */
using System;
using System.Threading;
using System.Diagnostics;

using Xamarin.Forms;

namespace JaldaLin
{
    public class BridgeContextPopup : SelmerelPopup, INavigationBridgeElement
    {
        private readonly Bridge _bridge;
        private readonly SelmerelLabel _info;
        private readonly SelmerelButton _switchConnectionMethodButton;
        private readonly SelmerelButton _connectDisconnectWifiButton;
        private readonly SelmerelButton _disableEnableWifiButton;
        /// <summary>
        /// Exists only for Wi-Fi capable, Connected bridges; otherwise it is null and the
        /// null-conditional start and stop calls do nothing.
        /// </summary>
        private Timer _refreshTimer;
        private CancellationTokenSource _cts;

        public BridgeContextPopup(Bridge bridge)
        {
            _bridge = bridge;

            Title = BridgeName.GetDisplayTitle(bridge.Name);

            if (bridge.CanWifi() && bridge.Runtime.State.HasFlag(BridgeState.Connected))
            {
                // A Timer built with only a callback does not fire until Change sets a due time,
                // which StartRefreshTimer does.
                _refreshTimer = new Timer(RefreshTimerHandler);
            }

            var scroll = new ScrollView { Orientation = ScrollOrientation.Vertical };
            var panel = new StackLayout { Spacing = 2, Orientation = StackOrientation.Vertical };

            _info = new SelmerelLabel { FontAttributes = FontAttributes.Bold };
            panel.Children.Add(_info);

            if (bridge.CanWifi() && bridge.Runtime.State.HasFlag(BridgeState.Connected))
            {
                _connectDisconnectWifiButton = new SelmerelButton();
                _connectDisconnectWifiButton.Clicked += ConnectDisconnectWifiButtonHandler;
                panel.Children.Add(_connectDisconnectWifiButton);

                // The switch button needs both transports; the repeated CanWifi check is always
                // true inside the outer block.
                if (bridge.CanBluetooth() && bridge.CanWifi())
                {
                    _switchConnectionMethodButton = new SelmerelButton();
                    _switchConnectionMethodButton.Clicked += SwitchConnectionMethodHandler;
                    panel.Children.Add(_switchConnectionMethodButton);
                }
            }

            if (!bridge.Runtime.State.HasFlag(BridgeState.Unpaired))
            {
                var manageButton = new SelmerelButton { Text = Localization.Current.sidebar_btb_floating_menu_manage };
                manageButton.Clicked += ManageBridgeHandler;
                panel.Children.Add(manageButton);

                var unpairButton = new SelmerelButton { Text = BridgeContextPopupTools.GetUnpairButtonText(bridge) };
                unpairButton.Clicked += UnpairHandler;
                panel.Children.Add(unpairButton);
            }

            // Compared with ==, so Connect via... appears only when the state is exactly
            // Connecting and carries no other flag.
            if (bridge.CanWifi() && bridge.Runtime.State == BridgeState.Connecting)
            {
                var connectViaButton = new SelmerelButton { Text = "Connect via..." };
                connectViaButton.Clicked += ConnectViaHandler;
                panel.Children.Add(connectViaButton);
            }

            if (ProductId.IsBox(bridge.Runtime.ProdKey) && bridge.Runtime.State.HasFlag(BridgeState.Connected))
            {
                var resetButton = new SelmerelButton { Text = "Reset" };
                resetButton.Clicked += ResetHandler;
                panel.Children.Add(resetButton);
            }

            // Disconnect is offered when any one of the Connected, Failed or Upgrading flags is
            // set.
            if (bridge.Runtime.State.HasFlag(BridgeState.Connected) || bridge.Runtime.State.HasFlag(BridgeState.Failed) || bridge.Runtime.State.HasFlag(BridgeState.Upgrading))
            {
                var disconnectButton = new SelmerelButton { Text = Localization.Current.sidebar_btb_floating_menu_disconnect };
                disconnectButton.Clicked += DisconnectHandler;
                panel.Children.Add(disconnectButton);
            }

            if (bridge.CanWifi() && bridge.Runtime.State.HasFlag(BridgeState.Connected))
            {
                _disableEnableWifiButton = new SelmerelButton();
                _disableEnableWifiButton.Clicked += DisableEnableEnableButtonHandler;
                panel.Children.Add(_disableEnableWifiButton);
            }

            var doneButton = new SelmerelButton { Text = Localization.Current.general_done };
            doneButton.Clicked += DoneHandler;
            panel.Children.Add(doneButton);

            scroll.Content = panel;
            Content = scroll;

            // Filled once here so the text and captions are set before the first timer tick.
            RefreshWifiContent();
        }

        private void ConnectDisconnectWifiButtonHandler(object sender, EventArgs e)
        {
            // Chosen from the configured mode: when the station mode is connected it disconnects
            // (falling back to AP); otherwise it joins an existing network.
            var mode = _bridge.Runtime.WifiStatus.GetConfiguredMode();
            if (mode.HasFlag(WifiMode.Connected))
            {
                DisconnectFromWifi();
            }
            else
            {
                ConnectToExistingWifi();
            }
        }

        private async void DisableEnableEnableButtonHandler(object sender, EventArgs e)
        {
            var mode = _bridge.Runtime.WifiStatus.GetConfiguredMode();
            var ap = mode.HasFlag(WifiMode.Ap);
            var sta = mode.HasFlag(WifiMode.Connected);
            // Either AP or station mode counts as Wi-Fi being on and leads to disabling it; with
            // neither, the AP is enabled.
            if (ap || sta)
            {
                await DisableWifi();
            }
            else
            {
                await EnableWifi();
            }
        }

        private async void ConnectToExistingWifi()
        {
            try
            {
                await Wifi.ConfigureNetworkToConnect2(true);
                // When the bridge is currently reached over Wi-Fi, the popup stops refreshing,
                // cancels pending work, switches the connection method with false and closes.
                if (_bridge.LastConnectionMethod == BridgeConnectionMethod.Wifi)
                {
                    StopRefreshTimer();
                    _cts?.Cancel();
                    BridgeConnector.DisconnectAndSwitchConnectionMethod(false);
                    Close();
                }
            }
            catch (Exception e)
            {
                // Exceptions break into an attached debugger and are otherwise dropped, so the
                // popup stays open.
                Debugger.Break();
            }
        }

        private async void DisconnectFromWifi()
        {
            try
            {
                await SetControlModeAndDisconnect(WifiMode.Ap);
            }
            catch (Exception e)
            {
                Debugger.Break();
            }
        }

        private static async System.Threading.Tasks.Task EnableWifi()
        {
            await WifiSender.SendControlCommand(WifiMode.Ap);
        }

        private async System.Threading.Tasks.Task DisableWifi()
        {
            try
            {
                // Bridges without Bluetooth need an extra confirmation before Wi-Fi is switched
                // off; declining returns without sending anything.
                if (!_bridge.CanBluetooth())
                {
                    if (!await SelmerelNavigation.Current.DisplayConfirmationAlert("Your ARTWIFI cannot be connected via Bluetooth. Are you really want to coninue?"))
                    {
                        return;
                    }
                }
                await SetControlModeAndDisconnect(WifiMode.Offline);
            }
            catch (Exception e)
            {
                Debugger.Break();
            }
        }

        private async System.Threading.Tasks.Task SetControlModeAndDisconnect(WifiMode control)
        {
            try
            {
                // The confirmation is asked only when the bridge is reached over Wi-Fi; declining
                // leaves the mode unchanged.
                var wifi = _bridge.LastConnectionMethod == BridgeConnectionMethod.Wifi;
                if (wifi)
                {
                    if (!await SelmerelNavigation.Current.DisplayConfirmationAlert("You will be disconnected from SelmerelBox. Are you sure?"))
                    {
                        return;
                    }
                }

                // The command is sent before the teardown, and the switch gets true only for
                // Offline: DisconnectFromWifi passes Ap (false), and DisableWifi passes Offline
                // (true).
                WifiSender.SendControlCommandSync(control);
                if (wifi)
                {
                    StopRefreshTimer();
                    _cts?.Cancel();
                    BridgeConnector.DisconnectAndSwitchConnectionMethod(control == WifiMode.Offline);
                    Close();
                }

            }
            catch (Exception e)
            {
                Debugger.Break();
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // A new source is created on every appearance because OnDisappearing disposes the old
            // one.
            _cts = new CancellationTokenSource();
            StartRefreshTimer();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            StopRefreshTimer();
            _cts?.Cancel();
            _cts?.Dispose();
            // The timer is disposed and set to null, so a later appearance of the same popup no
            // longer refreshes.
            _refreshTimer?.Dispose();
            _refreshTimer = null;
        }

        private void StartRefreshTimer()
        {
            // The first tick comes after one second, then one each second.
            _refreshTimer?.Change(1000, 1000);
        }

        private void StopRefreshTimer()
        {
            _refreshTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private void RefreshTimerHandler(object state)
        {
            // Timer callbacks run on a thread-pool thread, so the UI update is posted to the main
            // thread.
            Device.BeginInvokeOnMainThread(RefreshWifiContent);
        }

        private async void ConnectViaHandler(object sender, EventArgs e)
        {
            var res = await BridgeConnector.SelectConnectionMethodByUser(_bridge);
            // A cancelled choice leaves the popup open and the timer running.
            if (res == BridgeConnector.UserSelection.None)
            {
                return;
            }

            StopRefreshTimer();
            _cts?.Cancel();
            BridgeConnector.ConnectWithUserSelection(_bridge, res);
            Close();
        }

        private void SwitchConnectionMethodHandler(object sender, EventArgs e)
        {
            StopRefreshTimer();
            _cts?.Cancel();
            // Sets the bridge's reminder one day ahead before the connection method is switched.
            _bridge.Reminder = Reminder.Remind(TimeSpan.FromDays(1));
            BridgeConnector.DisconnectAndSwitchConnectionMethod(true);
            Close();
        }

        private void DoneHandler(object sender, EventArgs e)
        {
            Close();
        }

        private void RefreshWifiContent()
        {
            var status = _bridge.Runtime.WifiStatus;

            var s = string.Empty;
            if (_bridge.CanWifi())
            {
                // In developer mode the text starts with the whole status; the name of the last
                // station error is added whenever it is not WIFI_OK. Bridges without Wi-Fi leave
                // _info unchanged.
                if (SystemInfo.Current.DeveloperMode)
                {
                    s = $"Wifi status: {status}\n";
                }
                if (status.sta_last_connection_error != wifi_sta_error_e.WIFI_OK)
                {
                    s += status.sta_last_connection_error.ToString();
                }
                _info.Text = s;
            }

            var mode = status.GetConfiguredMode();
            var ap = mode.HasFlag(WifiMode.Ap);
            var sta = mode.HasFlag(WifiMode.Connected);
            if (_connectDisconnectWifiButton != null)
            {
                // The captions follow the configured mode, so they match the action that
                // ConnectDisconnectWifiButtonHandler and DisableEnableEnableButtonHandler will
                // take.
                _connectDisconnectWifiButton.Text = sta ? "Disconnect from WIFI" : "Connect to existing WIFI";
            }
            if (_disableEnableWifiButton != null)
            {
                _disableEnableWifiButton.Text = ap || sta ? "Disable WIFI" : "Enable WIFI";
            }
            if (_switchConnectionMethodButton != null)
            {
                var wifiRunning = mode.HasFlag(WifiMode.Ap) || mode.HasFlag(WifiMode.Connected);
                // The caption names the other method: when the last method was not Wifi, it reads
                // "Connect via WIFI".
                var switchToBluetooth = _bridge.LastConnectionMethod != BridgeConnectionMethod.Wifi;
                // Enabled only while AP or station mode is running and the last station error is
                // not WIFI_FAIL.
                _switchConnectionMethodButton.IsEnabled = wifiRunning && _bridge.Runtime.WifiStatus.sta_last_connection_error != wifi_sta_error_e.WIFI_FAIL;
                _switchConnectionMethodButton.Text = switchToBluetooth ? "Connect via WIFI" : "Connect via Bluetooth";
            }
        }

        private void UnpairHandler(object sender, EventArgs e)
        {
            // No confirmation is asked here; the popup closes first, then the bridge is unpaired.
            Close();
            BridgeService.Current.Unpair(_bridge);
        }

        private void ManageBridgeHandler(object sender, EventArgs e)
        {
            Close();
            var p = new ManageBridgePage(_bridge);
            // The popup is closed before the manage page is pushed; the push is not awaited.
            SelmerelNavigation.Current.PushAsync(p);
        }

        private void DisconnectHandler(object sender, EventArgs e)
        {
            // Pending work is cancelled and the popup closed before the disconnect is requested.
            _cts?.Cancel();
            Close();
            BridgeService.Current.Disconnect(true);
        }

        private async void ResetHandler(object sender, EventArgs e)
        {
            await BridgeContextPopupTools.Reset();
        }

        void INavigationBridgeElement.OnMessage()
        {
            // A navigation message closes the popup.
            Close();
        }
    }
}
