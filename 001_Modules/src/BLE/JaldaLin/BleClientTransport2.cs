/*
 * Wraps a BLE controller and a bridge scanner behind the IBluetoothAdminClient and
 * IControllerClient interfaces. The constructor builds the controller and registers itself as its
 * client. It also hooks a receive buffer whose payloads are raised as DataReceived, and resolves a
 * scanner from the service container. Start and Stop drive scanning and relay each discovery
 * through Discovered. Open, Close, Connect, Disconnect and Send forward to the controller, while
 * the controller callbacks are only logged.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Selmerel.Connection.Forms;
using Xamarin.Forms;
using Selmerel.Core;

namespace JaldaLin
{
    public class BleClientTransport2 : IBluetoothAdminClient, IControllerClient
    {
        private const string TAG = "Connection/BleClientTransport2";

        public event Action<byte[]> DataReceived;

        public event Action<BridgeScan> Discovered;


        private readonly BleController _controller;
        private readonly BleReceiveBuffer _buffer;

        private readonly IBridgeScanner _scanner;

        public BleClientTransport2()
        {
            Logger.Info(TAG);

            try
            {
                // Init(this) hands this instance to the controller as its client, so the interface
                // callbacks at the end of the class are reached through it.
                _controller = new BleController(BleContext.CreateForPassOnControl());
                _controller.Init(this);
                _buffer = new BleReceiveBuffer();
                _buffer.DataReceivedAction += BufferCommandReceivedHandler;

                // Takes the first scanner the factory returns for the combined BLE and Clasp
                // flags; First throws if the sequence is empty, and the catch below then logs
                // that.
                _scanner = SelmerelContainer.Current.Resolve<IConnectionFactory>()
                    .CreateBridgeScanners(BridgeScanFlags.Ble | BridgeScanFlags.Clasp).First();
            }
            catch (Exception ex)
            {
                // Failures are only logged, so any field not assigned before the failing step
                // stays null for the object's lifetime.
                Logger.Error(TAG, ex);
            }
        }

        private void AdminDiscoveredHandler(BridgeScan bridgeScan)
        {
            Logger.Info(TAG, $"discovery:{bridgeScan}");

            Discovered?.Invoke(bridgeScan);
        }


        public void Send(string message)
        {
            Logger.Info(TAG, "message:" + message);
            // Messages go out as UTF-8 bytes, so "ab" becomes two bytes and non-ASCII characters
            // take more than one byte each.
            var bytes = Encoding.UTF8.GetBytes(message);
            _controller.Send(bytes);
        }

        public void Start()
        {
            Logger.Info(TAG);
            _scanner.StartScan(AdminDiscoveredHandler);
        }

        public void Stop()
        {
            Logger.Info(TAG);
            _scanner.StopScan();
        }

        public void Open()
        {
            Logger.Info(TAG);
            _controller.Open();
        }

        public void Close()
        {
            Logger.Info(TAG);
            _controller.Close();
        }

        public async Task<ConnectResult> Connect(string id, CancellationToken token)
        {
            Logger.Info(TAG, "id:" + id);
            return await _controller.Connect(id, token);
        }

        public async Task<bool> Disconnect(CancellationToken token = default)
        {
            Logger.Info(TAG);
            return await _controller.Disconnect(token);
        }

        /// <summary>
        /// Called by the receive buffer; passes its byte arrays unchanged to DataReceived
        /// subscribers.
        /// </summary>
        private void BufferCommandReceivedHandler(byte[] bytes)
        {
            Logger.Info(TAG, $"bytes length:{bytes.Length}");
            DataReceived?.Invoke(bytes);
        }

        #region IControllerClient

        void IControllerClient.OnResponse(string response)
        {
            Logger.Info(TAG, "response:" + response);
        }

        void IControllerClient.OnPeripheralDisconnected(bool offline)
        {
            Logger.Info(TAG, $"offline:{offline}");
        }

        void IBluetoothAdminClient.OnControllerAdapterStateChanged(bool on)
        {
            Logger.Info(TAG, $"on:{on}");
        }

        #endregion
    }


    /// <summary>
    /// Plain holder pairing an id, a name and an integer timestamp with a BLE peripheral.
    /// </summary>
    public class AppInstanceBle
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int TimeStamp { get; set; }

        public IBlePeripheral Peripheral { get; set; }
    }
}
