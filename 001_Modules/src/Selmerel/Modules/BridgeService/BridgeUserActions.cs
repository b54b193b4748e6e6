/*
 * Handles bridge actions posted through SelmerelMessaging once Init has registered the handler: a
 * BRIDGE_ACTION_NONE action connects to the bridge, a BRIDGE_ACTION_CONTEXT action opens its
 * context popups, and other action types are ignored. Before connecting, the user is asked to pick
 * a radio frequency region if none is set. A freshly discovered bridge whose name matches a stored
 * one is merged into the stored entry, and that stored entry is the one connected.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BridgeUserActions
    {
        private const string TAG = "Connection/BridgeUserActions";
        public BridgeUserActions()
        {
            Logger.Info(TAG, "", ".ctor");
        }

        public void Init()
        {
            Logger.Info(TAG, "", nameof(Init));
            // Nothing is handled until Init runs; the constructor only logs.
            SelmerelMessaging.Current.Register<BridgeAction>(this, MessagingCenter_BridgeAction_Handler);
        }

        private void MessagingCenter_BridgeAction_Handler(object s, BridgeAction action)
        {
            Logger.Info(TAG, $"action:{action}", nameof(MessagingCenter_BridgeAction_Handler));
            switch (action.Action)
            {
                case BridgeActionType.BRIDGE_ACTION_NONE:
                    OnUserDefaultActionForBridge(action.Bridge);
                    break;
                case BridgeActionType.BRIDGE_ACTION_CONTEXT:
                    OnUserActionsForBridge(action.Bridge);
                    break;
            }
        }

        private async void OnUserDefaultActionForBridge(Bridge bridge)
        {
            Logger.Info(TAG, $"bridge:{bridge}", nameof(OnUserDefaultActionForBridge));
            if (bridge == null)
            {
                Logger.Error(TAG, "bridge == null", nameof(OnUserDefaultActionForBridge));
                return;
            }
            // With no region chosen the user is asked first; any popup result other than DONE
            // abandons the connection.
            if (SelmerelPref.sp_rf_region == RadioFreqRegion.NONE)
            {
                if (await RadioFreqRegionTools.ShowPopup() != PopupResult.DONE)
                {
                    return;
                }
            }
            bridge = await JoinBridgeCopy(bridge);
            BridgeConnector.ConnectFromUser(bridge);
        }

        private async void OnUserActionsForBridge(Bridge bridge)
        {
            Logger.Info(TAG, $"bridge:{bridge}", nameof(OnUserActionsForBridge));
            if (bridge == null)
            {
                Logger.Error(TAG, "bridge == null", nameof(OnUserActionsForBridge));
                return;
            }
            // In developer mode the extended popup comes first, and only a Positive result goes on
            // to the regular context popup.
            if (SystemInfo.Current.DeveloperMode)
            {
                BridgeContextPopup2 popup = new BridgeContextPopup2(bridge);
                if (await SelmerelNavigation.Current.ShowPopup(popup) != PopupResult.Positive)
                {
                    return;
                }
            }
            BridgeContextPopup popup2 = new BridgeContextPopup(bridge);
            await SelmerelNavigation.Current.ShowPopup(popup2);
        }

        /// <summary>
        /// Returns the bridge to connect to. That is the given one when it is not flagged
        /// DISCOVERED or when no stored bridge has its name, and otherwise the stored bridge. In
        /// the merge case the user is alerted, and the stored bridge takes the discovered
        /// Identifier as its BluetoothAddress only if it has none yet. The DISCOVERED flag is then
        /// cleared on the discovered copy, so a later call returns that copy unchanged at the first
        /// check.
        /// </summary>
        private async Task<Bridge> JoinBridgeCopy(Bridge bridge)
        {
            Logger.Info(TAG, "", nameof(JoinBridgeCopy));
            if (!bridge.Runtime.State.HasFlag(BridgeState.DISCOVERED))
            {
                Logger.Info(TAG, "!discovered => return", nameof(JoinBridgeCopy));
                return bridge;
            }
            BridgeViewModel existing = BridgeService.Current.GetBridgeByName(bridge.Name);
            if (existing == null)
            {
                Logger.Info(TAG, "!exists => return", nameof(JoinBridgeCopy));
                return bridge;
            }
            await SelmerelNavigation.Current.DisplayAlert($"Found copy of {bridge.Name}. The Address will be copied to existing one.");
            if (bridge.Runtime.State.HasFlag(BridgeState.DISCOVERED) && string.IsNullOrEmpty(existing.Bridge.BluetoothAddress))
            {
                existing.Bridge.BluetoothAddress = bridge.Identifier;
            }
            bridge.Runtime.State &= ~BridgeState.DISCOVERED;
            Logger.Info(TAG, $"copy found {bridge.Name}", nameof(JoinBridgeCopy));
            return existing.Bridge;
        }
    }
}
