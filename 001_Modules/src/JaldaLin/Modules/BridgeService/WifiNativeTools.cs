using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    /// <summary>The phone's Wi-Fi, through the platform's INativeService.</summary>
    public static class WifiNativeTools
    {
        private const string TAG = "Connection/WifiNativeTools";

        public static Task<string> GetCurrentNetwork(CancellationToken token = default)
        {
            return SelmerelContainer.Current.Resolve<INativeService>().WifiGetCurrentNetwork(token);
        }

        /// <summary>Joins the (open) access point of the bridge with this name.</summary>
        public static Task<bool> Join(string bridgeName, CancellationToken token)
        {
            var ssid = BridgeName.ToSsid(bridgeName);
            Logger.Info(TAG, $"ssid:{ssid}");
            return SelmerelContainer.Current.Resolve<INativeService>().WifiConnect(ssid, null, token);
        }
    }
}
