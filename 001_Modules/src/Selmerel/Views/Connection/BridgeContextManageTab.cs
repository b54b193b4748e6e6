/*
 * Builds a scrollable settings tab for one bridge: an editable label, a switch for keeping the
 * radio pin, and buttons for reset, unpair, disconnect and connect, plus developer-only diagnostic
 * rows. Edits to the label and the pin switch are written straight onto the Bridge and persisted
 * through SaveBridge, which stamps the change time and then calls BridgeService.Current.Save.
 * OnAppearing copies the bridge's current label and pin setting into the controls. Refresh chooses
 * which of the reset, disconnect and connect buttons are visible from the runtime state flags. The
 * action buttons pass their work to BridgeService, BridgeConnector or BridgeContextPopupTools.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class BridgeContextManageTab : BridgeContextTab
    {
        const string TAG = "Connection/BridgeContextManageTab";
        /// <summary>
        /// Holds the bridge label, capped at 20 characters; the value is committed only when the
        /// entry loses focus.
        /// </summary>
        private readonly SelmerelEntry _bridgeLabel;
        private readonly SwitchButton _saveRadioPin;
        private readonly SelmerelButton _resetButton;
        private readonly SelmerelButton _unpairButton;
        private readonly SelmerelButton _disconnectButton;
        private readonly SelmerelButton _connectButton;

        public BridgeContextManageTab(BridgeContextPopup2 popup, Bridge bridge)
            :base(popup, bridge)
        {

            // Rows are appended in order through row++, so each control gets the next free row and
            // skipped optional rows leave no gaps.
            var grid = new ElementGrid(20, 4);
            grid.Padding = SelmerelSizes.Spacing;
            var row = 0;

            var brideLabel = new MyLabel(Localization.Current.todo_label);
            _bridgeLabel = new SelmerelEntry { MaxLength = 20 };
            _bridgeLabel.Unfocused += BridgeLabelHandler;
            grid.AddElementControls(row++, brideLabel, _bridgeLabel);

            var saveRadioPinLabel = new MyLabel(Localization.Current.todo_save_radiopin);
            _saveRadioPin = new SwitchButton();
            _saveRadioPin.Toggled += SaveRadioPinHandler;
            grid.AddElementControls(row++, saveRadioPinLabel, _saveRadioPin);

            _resetButton = new SelmerelButton { Text = "Reset" };
            _resetButton.Clicked += ResetHandler;
            grid.AddElementControls(row++, _resetButton);

            // The unpair button exists only when the bridge is not flagged Unpaired, so
            // _unpairButton can stay null; no other method reads it.
            if (!bridge.Runtime.State.HasFlag(BridgeState.Unpaired))
            {
                _unpairButton = new SelmerelButton { Text = BridgeContextPopupTools.GetUnpairButtonText(bridge) };
                _unpairButton.Clicked += UnpairHandler;
                grid.AddElementControls(row++, _unpairButton);
            }

            _disconnectButton = new SelmerelButton { Text = Localization.Current.sidebar_btb_floating_menu_disconnect };
            _disconnectButton.Clicked += DisconnectHandler;
            grid.AddElementControls(row++, _disconnectButton);

            _connectButton = new SelmerelButton { Text = "Connect" };
            _connectButton.Clicked += ConnectHandler;
            grid.AddElementControls(row++, _connectButton);

            // Developer mode adds a separator and then one key/value row for each entry returned
            // by GetDevInfo.
            if (SystemInfo.Current.DeveloperMode)
            {
                var separatorView = new SeparatorView("DEVELOPMENT");
                grid.AddElementControls(row++, separatorView);

                foreach (var info in BridgeContextPopupTools.GetDevInfo(Bridge))
                {
                    var label = new MyLabel(info.Key);
                    var value = new SelmerelLabel { Text = $"{info.Value}" };
                    grid.AddElementControls(row++, label, value);
                }
            }

            var scroll = new ScrollView();
            // Fixing the height at half the screen makes a long list of developer rows scroll
            // instead of growing the tab.
            scroll.HeightRequest = SelmerelSizes.ScreenHeight * 0.5;
            scroll.Content = grid;
            Content = scroll;
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Logger.Info(TAG, $"", nameof(OnAppearing));

            // Read on every appearance rather than in the constructor, so the controls show the
            // bridge's values as they are now.
            _bridgeLabel.Text = Bridge.Label;
            _saveRadioPin.IsToggled = Bridge.SaveRadioPin;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            Logger.Info(TAG, $"", nameof(OnDisappearing));
        }

        public override void Refresh()
        {
            var state = Bridge.Runtime.State;
            var box = ProductId.IsBox(Bridge.Runtime.ProdKey);
            Logger.Info(TAG, $"state:{state}, box:{box}", nameof(Refresh));

            var connected = state.HasFlag(BridgeState.Connected);
            var failed = state.HasFlag(BridgeState.Failed);
            var upgrading = state.HasFlag(BridgeState.Upgrading);
            var paused = state.HasFlag(BridgeState.Paused);
            var connecting = state == BridgeState.Connecting;

            // Paused overrides the other flags: Connected|Paused gives showConnected false, which
            // hides Disconnect and shows Connect.
            var showConnected = (connected || failed || upgrading) && !paused;
            // Reset appears only for a box product that is currently Connected; a box in the
            // Failed state gets no reset.
            var showReset = box && connected;
            _resetButton.IsVisible = showReset;
            _disconnectButton.IsVisible = showConnected;
            _connectButton.IsVisible = !showConnected;
        }

        /// <summary>
        /// The change time is stamped before saving so the stored record carries the time of this
        /// edit.
        /// </summary>
        private void SaveBridge()
        {
            Bridge.Runtime.UpdateChangedAt();
            BridgeService.Current.Save();
        }

        private void BridgeLabelHandler(object sender, FocusEventArgs e)
        {
            Logger.Info(TAG, $"", nameof(BridgeLabelHandler));
            // Whatever text the entry holds is stored as it is, including an empty string.
            Bridge.Label = _bridgeLabel.Text;
            SaveBridge();
        }

        private void SaveRadioPinHandler(object sender, System.EventArgs e)
        {
            Logger.Info(TAG, $"", nameof(SaveRadioPinHandler));
            Bridge.SaveRadioPin = _saveRadioPin.IsToggled;
            // Turning the switch on copies the current sp_radiopin preference into SavedRadioPin;
            // turning it off resets the stored pin to 0.
            Bridge.SavedRadioPin = Bridge.SaveRadioPin ? SelmerelPref.sp_radiopin : 0;
            SaveBridge();
        }

        private async void ResetHandler(object sender, System.EventArgs e)
        {
            await BridgeContextPopupTools.Reset();
        }

        private async void UnpairHandler(object sender, System.EventArgs e)
        {
            Logger.Info(TAG, $"", nameof(UnpairHandler));

            // Declining the confirmation leaves the bridge untouched; on acceptance the popup
            // closes before the disconnect and unpair begin.
            if (!await BridgeService.Current.ConfirmUnpair(Bridge))
            {
                return;
            }

            Popup.Close();
            BridgeService.Current.DisconnectAndUnpair(Bridge);
        }

        private async void DisconnectHandler(object sender, System.EventArgs e)
        {
            Logger.Info(TAG, $"", nameof(DisconnectHandler));
            if (!await SelmerelNavigation.Current.DisplayConfirmationAlert())
            {
                return;
            }

            // Runs only after the generic confirmation alert returns true.
            BridgeService.Current.Disconnect(true);
        }

        private async void ConnectHandler(object sender, System.EventArgs e)
        {
            var canWifi = Bridge.CanWifi();
            Logger.Info(TAG, $"canWifi:{canWifi}", nameof(ConnectHandler));
            // Bluetooth is the default when the bridge cannot use Wi-Fi; otherwise the user picks,
            // and None means the choice was cancelled.
            var userSelection = BridgeConnector.UserSelection.Bluetooth;
            if (canWifi)
            {
                userSelection = await BridgeConnector.SelectConnectionMethodByUser(Bridge);
            }

            if (userSelection == BridgeConnector.UserSelection.None)
            {
                return;
            }

            BridgeConnector.ConnectWithUserSelection(Bridge, userSelection);
        }
    }
}
