/*
 * Drives a BLE link to a chosen peripheral through an ICentral taken from Xamarin
 * DependencyService. Connect builds a BleConnection and the link then advances through handlers in
 * a fixed order: connected, MTU request, service discovery, connection Init, notification
 * subscription, Connected state. A failure at any stage while IsConnecting goes through
 * OnConnectionFailedHandler. Outgoing strings are queued and written, after binary encoding, by
 * one long-running consumer. Incoming notifications are decoded and queued for a second consumer
 * that hands them to the connection, whose buffer raises complete replies back into
 * ProcessResponse.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Selmerel.Core;
using JaldaLin.BleCore;
using Xamarin.Forms;
using JaldaLin.Devices;

namespace JaldaLin
{
    public class BleController : ControllerBluetooth
    {
        private const string TAG = "Connection/BleController";
        private const string BTTAG = "BtEcho/BleController";
        private const string DESCRIPTOR_UUID = "00002902-0000-1000-8000-00805f9b34fb";

        private readonly ICentral _central;
        private readonly string SERVICE_DATA_UUID = "00002a8c-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// Filled by Send(string) and drained in FIFO order by the first consumer, which awaits
        /// each SendFromQueue before taking the next, so queued writes run one at a time.
        /// </summary>
        private readonly BlockingCollection<string> _sendQueue;
        /// <summary>
        /// Holds decoded notification text; the second consumer processes it so the notification
        /// callback returns without waiting on parsing.
        /// </summary>
        private readonly BlockingCollection<string> _responseQueue;

        /// <summary>
        /// Replaced by Connect and nulled by Disconnect while consumer threads may use it, so send
        /// paths copy it into a local first.
        /// </summary>
        private BleConnection _connection;
        private readonly BleContext _context;
        /// <summary>
        /// Held for the whole chunk loop of Send(byte[]) so pieces of two concurrent payloads
        /// cannot interleave.
        /// </summary>
        private readonly object _sendLocker = new object();
        /// <summary>
        /// 23 is the default BLE ATT MTU, in use until MtuChangedHandler stores the negotiated
        /// value; each write carries _mtu - 3 bytes, so 20 by default.
        /// </summary>
        private int _mtu = 23;

        public BleController(BleContext context)
        {
            Logger.Info(TAG);
            _context = context;
            var centralFactory = DependencyService.Get<ICentralFactory>();
            _central = centralFactory.GetCentral(DESCRIPTOR_UUID, SERVICE_DATA_UUID);
            _central.PeripheralDiscovered += CentralPeripheralDiscoveredHandler;
            _central.StateChanged += CentralStateChangedHandler;
            _sendQueue = new BlockingCollection<string>(new ConcurrentQueue<string>());
            _responseQueue = new BlockingCollection<string>(new ConcurrentQueue<string>());
            Task.Factory.StartNew(async () =>
            {
                foreach (var request in _sendQueue.GetConsumingEnumerable())
                {
                    await SendFromQueue(request);
                }
            }, TaskCreationOptions.LongRunning);
            Task.Factory.StartNew(() =>
            {
                foreach (var response in _responseQueue.GetConsumingEnumerable())
                {
                    ProcessResponseFromQueue(response);
                }
            }, TaskCreationOptions.LongRunning);
        }

        private void CentralStateChangedHandler()
        {
            Logger.Info(TAG);
            var enabled = _central.IsEnabled();
            OnAdapterStateChanged(enabled);
        }

        /// <summary>
        /// Subscribed to the connection buffer's Received event in Connect; hands each reply to the
        /// base ProcessResponse, which forwards it to the app service.
        /// </summary>
        private void BufferReceiveHandler(string response)
        {
            ProcessResponse(response);
        }


        #region ICentral

        /// <summary>
        /// Filters scan results to known products: a name whose product key has ProdId 0 is
        /// dropped, others are reported with RSSI narrowed to short plus the advertised service
        /// data.
        /// </summary>
        private void CentralPeripheralDiscoveredHandler(object sender, AdvertiseEventArgs e)
        {
            var peripheral = e.Peripheral;

            var product = SelmerelPeripheralHelper.GetSelmerelPeripheralProductKey(peripheral?.Name);
            if (product.ProdId == 0)
            {
                return;
            }

            OnDiscovered(peripheral.Address, peripheral.Name, (short) e.Rssi, e.ServiceData);
        }

        #region Send / Receive

        /// <summary>
        /// Starts the connect chain; the outcome arrives later through PeripheralConnectedHandler,
        /// MtuChangedHandler and ServicesDiscoveredHandler in that order, each of which can end in
        /// OnConnectionFailedHandler.
        /// </summary>
        public override void Connect()
        {
            Logger.Info(TAG);

            // Clears the static BinModeHelper codec state before a new session, since both
            // encoding and decoding go through it.
            BinModeHelper.Reset();

            var peripheral = CreatePeripheral();
            if (peripheral == null)
            {
                SetState(ConnectionState.Disconnected);
                return;
            }

            var serviceUuid = _context.ServiceId;
            var sendCharacteristicUuid = _context.SendCharacteristicId;
            var receiveCharacteristicUuid = _context.ReceiveCharacteristicId;
            var airUpdateCharacteristicUuid = _context.StatusCharacteristicId ?? string.Empty;

            _connection = new BleConnection(serviceUuid, sendCharacteristicUuid, receiveCharacteristicUuid, airUpdateCharacteristicUuid, peripheral);

            _connection.Peripheral.Connected -= PeripheralConnectedHandler;
            _connection.Peripheral.Connected += PeripheralConnectedHandler;
            _connection.Peripheral.Disconnected -= PeripheralDisconnectedHandler;
            _connection.Peripheral.Disconnected += PeripheralDisconnectedHandler;

            _connection.Buffer.Received -= BufferReceiveHandler;
            _connection.Buffer.Received += BufferReceiveHandler;
            // Drops any partial reply left from an earlier session so it cannot be prefixed to the
            // first reply of this one.
            _connection.Buffer.Reset();

            _connection.Peripheral.Connect(10000);
        }

        private void PeripheralDisconnectedHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);

            OnPeripheralDisconnected();
        }

        /// <summary>
        /// Returns null when Address is null or when any step throws; an exception is passed to
        /// Tiamat.ShitHappens together with nix and not rethrown.
        /// </summary>
        private IPeripheral CreatePeripheral()
        {
            Logger.Info(TAG);
            var nix = new Nix();
            try
            {
                nix.X();
                var currentPeripheral = Address;
                nix.X();
                if (currentPeripheral == null)
                {
                    nix.X();
                    return null;
                }
                nix.X();
                var id = currentPeripheral;
                nix.X();
                var peripheral = _central.CreatePeripheral(id);
                nix.X();
                return peripheral;
            }
            catch (Exception e)
            {
                Tiamat.ShitHappens(e, nix);
            }

            return null;
        }

        /// <summary>
        /// Acts only while a connect is in progress, so a failing stage arriving after the attempt
        /// was cancelled or finished leaves the state alone.
        /// </summary>
        private void OnConnectionFailedHandler()
        {
            Logger.Info(TAG, $"IsConnecting:{IsConnecting}");
            if (IsConnecting)
            {
                Disconnect();
                SetState(ConnectionState.Disconnected);
            }
        }

        private void PeripheralConnectedHandler(object sender, EventArgs e)
        {
            Logger.Info(TAG);

            var connectionArgs = e as ConnectionChangedEventArgs;
            // Every stage checks both the operation status and IsConnecting, so a stage completing
            // after the attempt was abandoned takes the failure path instead of continuing.
            if (connectionArgs.Status != PeripheralOperationStates.Success
                || !IsConnecting)
            {
                OnConnectionFailedHandler();
                return;
            }

            try
            {
                _connection.Peripheral.MtuChanged -= MtuChangedHandler;
                _connection.Peripheral.MtuChanged += MtuChangedHandler;
                // Asks for a 512-byte MTU; the granted value, possibly smaller, comes back in
                // MtuChangedHandler, which continues the chain.
                _connection.Peripheral.RequestMtu(512);
            }
            catch (Exception)
            {
                OnConnectionFailedHandler();
            }
        }

        private void MtuChangedHandler(object sender, MtuChangedEventArgs e)
        {
            Logger.Info(TAG);

            if (e.Status != PeripheralOperationStates.Success
                || !IsConnecting)
            {
                OnConnectionFailedHandler();
                return;
            }

            // Sets the chunk size for Send(byte[]): a granted MTU of 247 gives 244-byte writes.
            _mtu = e.Mtu;

            try
            {
                _connection.Peripheral.ServicesDiscovered -= ServicesDiscoveredHandler;
                _connection.Peripheral.ServicesDiscovered += ServicesDiscoveredHandler;
                _connection.DiscoverServices();
            }
            catch (Exception e1)
            {
                Debugger.Break();
                Logger.Error(TAG, e1);
                OnConnectionFailedHandler();
            }
        }

        private async void ServicesDiscoveredHandler(object sender, ServicesDiscoveredEventArgs e)
        {
            Logger.Info(TAG);

            if (e.Status != PeripheralOperationStates.Success
                || !IsConnecting)
            {
                OnConnectionFailedHandler();
                return;
            }

            try
            {
                // On failure, a connection reporting NotInBlueMode also records a ModeChanged
                // error before the attempt is failed.
                if (!await _connection.Init())
                {
                    if (_connection.NotInBlueMode) AddError(ControllerErrorType.ModeChanged, "not in blue mode");
                    OnConnectionFailedHandler();
                    return;
                }

                // Disconnect cancels the connection while Init is awaited; the handler then stops
                // without subscribing or changing state.
                if (_connection.IsCancellationRequested())
                {
                    Logger.Info(TAG, "cancellation requested");
                    return;
                }


                // Notifications are subscribed only after Init succeeded, so no response is queued
                // before the connection is ready; Connected is reported last.
                _connection.Peripheral.NotificationReceived -= NotificationReceivedHandler;
                _connection.Peripheral.NotificationReceived += NotificationReceivedHandler;

                Esp32Uuid = _connection.Esp32Uuid;

                SetState(ConnectionState.Connected);
            }
            catch (Exception e1)
            {
                Debugger.Break();
                Logger.Error(TAG, e1);
                OnConnectionFailedHandler();
            }
        }

        /// <summary>
        /// Runs on the BLE callback thread: decodes the raw bytes through the shared BinModeHelper
        /// and leaves parsing to the response consumer.
        /// </summary>
        private void NotificationReceivedHandler(object sender, NotificationReceivedEventArgs e)
        {
            var data = e.Data;
            Logger.Info(BTTAG, $"data:{data.ToLoggerString()}");
            var response = BinModeHelper.DecodeTelegram(data);
            Logger.Info(BTTAG, $"response:{response}");
            _responseQueue.Add(response);
        }

        /// <summary>
        /// Runs on the response consumer thread; empty decodes are skipped, and exceptions are only
        /// logged so the consumer loop keeps running.
        /// </summary>
        private void ProcessResponseFromQueue(string response)
        {
            if (string.IsNullOrEmpty(response))
            {
                return;
            }

            try
            {
                Logger.Info(BTTAG, $"response:{response}");
                _connection.OnDataReceived(response);
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
            }
        }

        /// <summary>
        /// Handlers are removed first so teardown raises nothing into this controller, then Cancel
        /// lets an in-flight Init stop, then the link drops; no state is reported here.
        /// </summary>
        public override void Disconnect()
        {
            Logger.Info(TAG);

            if (_connection == null)
            {
                return;
            }

            Unsubscribe();
            _connection.Cancel();
            _connection.Peripheral.Disconnect();
            _connection = null;
        }

        private void Unsubscribe()
        {
            Logger.Info(TAG);

            if (_connection == null)
            {
                return;
            }

            _connection.Peripheral.Connected -= PeripheralConnectedHandler;
            _connection.Peripheral.Disconnected -= PeripheralDisconnectedHandler;
            _connection.Peripheral.MtuChanged -= MtuChangedHandler;
            _connection.Peripheral.ServicesDiscovered -= ServicesDiscoveredHandler;
            _connection.Peripheral.NotificationReceived -= NotificationReceivedHandler;
        }

        #endregion

        #region Pairing / Adapter

        public override void EnableBluetooth()
        {
            _central.Enable();
        }

        public override bool IsPaired(string id)
        {
            return _central.IsPaired(id);
        }

        public override void Pair(string id)
        {
            Logger.Info(TAG);
            try
            {
                _central.Pair(id);
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
            }
        }

        #endregion

        #region Manage Connection / Send

        /// <summary>
        /// Only enqueues; the write happens later on the send consumer, after binary encoding.
        /// </summary>
        public override void Send(string command)
        {
            Logger.Info(BTTAG, $"command:{command}");
            _sendQueue.Add(command);
        }

        /// <summary>
        /// Works on a local copy of _connection; a request arriving while disconnected is dropped,
        /// and a failed write is not retried.
        /// </summary>
        private async Task SendFromQueue(string request)
        {
            var bin = BinModeHelper.EncodeTelegram(request);
            
            var connection = _connection;
            var disconnected = connection == null || !connection.Peripheral.IsConnected;
            Logger.Info(BTTAG, $"bin:{BinModeHelper.State} request:{request}, disconnected:{disconnected}, bytes:{bin.ToLoggerString()}");
            if (disconnected)
            {
                Debugger.Break();
                return;
            }

            var result = connection.SendCharacteristic.WriteData(bin);

            Logger.Info(BTTAG, $"result:{result}");

            if (result != BleResult.SUCCESS)
            {
                Debugger.Break();
            }
        }

        // One GATT write carries at most MTU-3 bytes: a longer telegram goes in pieces, in order.
        public void Write(byte[] data) => Send(data);

        /// <summary>
        /// With _mtu 23 a 50-byte array goes as 20, 20 and 10 bytes; the first failing piece ends
        /// the loop, leaving the rest unsent. This writes on the caller's thread, not the queue.
        /// </summary>
        public override void Send(byte[] data)
        {
            var connection = _connection;
            if (connection == null || !connection.Peripheral.IsConnected)
            {
                Logger.Warn(BTTAG, "disconnected");
                return;
            }
            lock (_sendLocker)
            {
                for (var offset = 0; offset < data.Length; offset += _mtu - 3)
                {
                    var result = connection.SendCharacteristic.WriteData(data.Skip(offset).Take(_mtu - 3).ToArray());
                    if (result != BleResult.SUCCESS)
                    {
                        Logger.Warn(BTTAG, $"result:{result}");
                        return;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Unpairs only peripherals whose name maps to a nonzero product id, leaving other bonded
        /// devices alone.
        /// </summary>
        public override void UnpairAll()
        {
            Logger.Info(TAG);
            _central.UnpairAll(name => SelmerelPeripheralHelper.GetSelmerelPeripheralProductKey(name).ProdId != 0);
        }

        protected override void OnStartDiscovery()
        {
            Logger.Info(TAG);
            _central.StartScan();
        }

        /// <summary>
        /// The base call runs StopDiscovery first, clearing the discovery flag and cancelling the
        /// wait, before the scan itself stops.
        /// </summary>
        protected override void OnStopDiscovery()
        {
            Logger.Info(TAG);
            base.OnStopDiscovery();
            _central.StopScan();
        }

        public override bool IsBluetoothEnabled()
        {
            return _central.IsEnabled();
        }

        public override bool IsDiscovering()
        {
            return _central.IsDiscovering;
        }

        public override bool CanWrite()
        {
            return true;
        }

        public override void Dispose()
        {
            Logger.Info(TAG);
            base.Dispose();
        }

        #endregion
        
    }
}
