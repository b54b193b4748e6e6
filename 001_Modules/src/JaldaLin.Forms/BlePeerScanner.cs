/*
 * Discovers nearby peers over Bluetooth LE. The first BLE bridge scanner from the resolved
 * connection factory reports scan results, and each result becomes a Peer whose BluetoothAddress
 * is the scan's Id and whose Name is the scan's Name; that Peer is raised through Discovered.
 * Start and Stop are passed straight to that scanner.
 */
namespace JaldaLin
{
    public class BlePeerScanner : IPeerScanner
    {
        private const string TAG = "PassControlLogging/BlePeerScanner";

        private readonly IBridgeScanner _scanner;

        public event System.Action<Peer> Discovered;

        public BlePeerScanner ()
        {
            this._scanner = System.Linq.Enumerable.FirstOrDefault(SelmerelContainer.Current.Resolve<IConnectionFactory>().CreateBridgeScanners(BridgeScanFlags.Ble));
        }

        public void Start ()
        {
            Logger.Info("PassControlLogging/BlePeerScanner", "", "Start", 25);
            this._scanner.StartScan(delegate (BridgeScan bridgeScan)
            {
                Peer obj = new Peer
                {
                    BluetoothAddress = bridgeScan.Id,
                    Name = bridgeScan.Name
                };
                // The handler is copied to a local first, so a subscriber removed between the
                // check and the call cannot cause a null invocation.
                System.Action<Peer> discovered = this.Discovered;
                discovered?.Invoke(obj);
            });
        }

        public void Stop ()
        {
            Logger.Info("PassControlLogging/BlePeerScanner", "", "Stop", 31);
            this._scanner.StopScan();
        }
    }
}
