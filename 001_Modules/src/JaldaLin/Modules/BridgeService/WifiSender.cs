using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>Wi-Fi commands to the connected bridge. The mode is set through the Wi-Fi status parameter (2909),
    /// whose first byte reads back the configured mode.</summary>
    public static class WifiSender
    {
        private const string TAG = "Wifi/WifiSender";
        private const int WIFI_STATUS = 2909;
        // Not named in the tree: the parameter that asks the bridge for the networks it sees.
        internal const int WIFI_NETWORK_LIST = 2910;

        public static async Task SendControlCommand(WifiMode mode)
        {
            Logger.Info(TAG, $"mode:{mode}");
            var result = await CoreService.Current.Async_SendCommand(WIFI_STATUS, CreateControlCommand(mode), new CancellationTokenSource(), 1500);
            var status = result?.Get(WIFI_STATUS);
            if (!string.IsNullOrEmpty(status) && BridgeData.Current.CurrentBridge != null)
            {
                BridgeData.Current.CurrentBridge.Runtime.WifiStatus = WifiInterop.ParseWifiStatus(status);
            }
        }

        public static void SendControlCommandSync(WifiMode mode)
        {
            Logger.Info(TAG, $"mode:{mode}");
            CoreService.Current.SendCommand(CreateControlCommand(mode), true);
        }

        public static void SendGetNetworkList()
        {
            Logger.Info(TAG);
            var command = new BoxCommand { IsNoTargetCommand = true };
            command.AddParam(WIFI_NETWORK_LIST);
            CoreService.Current.SendCommand(command, true);
        }

        private static BoxCommand CreateControlCommand(WifiMode mode)
        {
            var command = new BoxCommand { IsNoTargetCommand = true };
            command.AddParam(WIFI_STATUS, (int)mode);
            return command;
        }
    }
}
