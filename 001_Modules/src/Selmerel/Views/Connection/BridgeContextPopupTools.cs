using System.Collections.Generic;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>What the bridge menus (BridgeContextPopup, its manage tab, ManageBridgePage) share.</summary>
    public static class BridgeContextPopupTools
    {
        private const string TAG = "Connection/BridgeContextPopupTools";

        /// <summary>A Bluetooth bridge is unpaired; one reached only over Wi-Fi is forgotten.</summary>
        public static string GetUnpairButtonText(Bridge bridge)
        {
            return bridge.CanBluetooth() ? "Unpair" : "Forget";
        }

        /// <summary>What developers see of a bridge.</summary>
        public static Dictionary<string, object> GetDevInfo(Bridge bridge)
        {
            var runtime = bridge.Runtime;
            return new Dictionary<string, object>
            {
                { "Identifier", bridge.Identifier },
                { "Bluetooth", bridge.BluetoothAddress },
                { "Network", bridge.NetworkAddress },
                { "Product", runtime.ProdKey },
                { "State", runtime.State },
                { "Method", runtime.ConnectionMethod },
                { "Last method", bridge.LastConnectionMethod },
                { "Address", runtime.ConnectionAddress },
                { "Rssi", runtime.Rssi },
                { "Esp32 uuid", runtime.Esp32Uuid },
                { "Firmware", BridgeData.Current.CurrentBridge == bridge ? BridgeData.Current.FirmwareVersion : null },
            };
        }

        /// <summary>Resets (restarts) the connected box after the user confirms; the app reconnects afterwards.</summary>
        public static async Task Reset()
        {
            Logger.Info(TAG, "", nameof(Reset));
            if (!await SelmerelNavigation.Current.DisplayConfirmationAlert())
            {
                return;
            }
            BridgeService.Current.OnRebooting();
            CoreService.Current.SendRebootCommand();
        }
    }
}
