/*
 * Connects to or disconnects from a bridge through work posted to the main thread, and lists the
 * known bridges.
 */
using System.Linq;

namespace JaldaLin
{
    public class UserActions_Connection_Implementation : IUserActions_Connection, IUserActions
    {
        /// <summary>
        /// A null or empty id means the last connected bridge. When no bridge is found the call
        /// returns silently; otherwise the connection starts on the main thread after this method
        /// returns.
        /// </summary>
        public void Connect(string bridgeId)
        {
            Bridge bridge;
            if (string.IsNullOrEmpty(bridgeId))
            {
                bridge = BridgeService.Current.GetLastConnectedBridge();
            }
            else
            {
                bridge = BridgeService.Current.GetBridgeById(bridgeId)?.Bridge;
            }
            if (bridge == null)
            {
                return;
            }
            SelmerelMainThread.BeginInvokeOnMainThread(() =>
            {
                BridgeConnector.ConnectFromUser(bridge);
            });
        }

        /// <summary>
        /// Returns at once; the disconnect runs later on the main thread.
        /// </summary>
        public void Disconnect(bool offline)
        {
            SelmerelMainThread.BeginInvokeOnMainThread(() =>
            {
                BridgeService.Current.Disconnect(offline, null);
            });
        }
        
        public object GetBridges()
        {
            return BridgeService.Current.GetBridges().ToList();
        }

    }
}
