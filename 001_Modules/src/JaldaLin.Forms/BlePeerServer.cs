/*
 * Advertises this device over BLE under a given name and passes on what peers write to it. The
 * constructor resolves the BLE server and initializes it with the receive characteristic, service
 * and descriptor ids from the pass-on-control context, then subscribes to it. The two private
 * handlers forward received data to ConfigReceived and connection state to StateChanged. Start and
 * Stop begin and end advertising.
 */
namespace JaldaLin
{
    public class BlePeerServer : IPeerAdvertiser, IPeerConfigReceiver
    {
        private const string TAG = "PassControlLogging/BlePeerServer";

        private readonly IBleServer _server;

        private readonly string _name;

        public event System.Action<byte[]> ConfigReceived;

        public event System.Action<bool> StateChanged;

        public BlePeerServer (string name)
        {
            this._name = name;
            BleContext bleContext = BleContext.CreateForPassOnControl();
            this._server = SelmerelContainer.Current.Resolve<IBleServer>();
            // Init runs in the constructor, before the handlers are attached and before Start can
            // be called, so advertising uses the ids set here.
            this._server.Init(bleContext.ReceiveCharacteristicId, bleContext.ServiceId, bleContext.DescriptorId);
            this._server.DataReceived += this.ServerOnDataReceived;
            this._server.StateChanged += this.ServerOnStateChangedHandler;
        }

        private void ServerOnStateChangedHandler (bool connected)
        {
            System.Action<bool> stateChanged = this.StateChanged;
            stateChanged?.Invoke(connected);
        }

        private void ServerOnDataReceived (byte[] bytes)
        {
            System.Action<byte[]> configReceived = this.ConfigReceived;
            configReceived?.Invoke(bytes);
        }

        public void Start ()
        {
            Logger.Info("PassControlLogging/BlePeerServer", "", "Start", 44);
            this._server.StartAdvertising(this._name);
        }

        public void Stop ()
        {
            Logger.Info("PassControlLogging/BlePeerServer", "", "Stop", 50);
            this._server.StopAdvertising();
        }
    }
}
