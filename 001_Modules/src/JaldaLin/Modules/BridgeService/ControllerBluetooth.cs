using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace JaldaLin
{
    // A Bluetooth controller (LE or classic): the connect sequence of a subclass runs from Connect() and ends in
    // SetState(Connected) or SetState(Disconnected); replies go to the client one by one.
    public abstract class ControllerBluetooth : IController
    {
        private const string TAG = "Connection/ControllerBluetooth";

        private readonly List<ControllerError> _errors = new List<ControllerError>();
        private TaskCompletionSource<bool> _connectTcs;
        private IControllerClient _client;

        protected string Address { get; private set; }

        protected bool IsConnecting => _connectTcs != null;

        protected bool IsConnected { get; private set; }

        protected uint Esp32Uuid { get; set; }

        public void Init(IControllerClient client)
        {
            _client = client;
        }

        public virtual void Open()
        {
        }

        public virtual void Close()
        {
        }

        public async Task<ConnectResult> Connect(string address, CancellationToken token)
        {
            Logger.Info(TAG, $"address:{address}");
            Address = address;
            Esp32Uuid = 0;
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            _connectTcs = tcs;
            using (token.Register(() => tcs.TrySetCanceled()))
            {
                try
                {
                    Connect();
                    var connected = await tcs.Task;
                    return new ConnectResult { Success = connected, Esp32Uuid = Esp32Uuid };
                }
                catch (OperationCanceledException)
                {
                    _connectTcs = null;
                    Disconnect();
                    throw;
                }
            }
        }

        public async Task<bool> Disconnect(CancellationToken token)
        {
            Logger.Info(TAG);
            IsConnected = false;
            Disconnect();
            await Task.Yield();
            return true;
        }

        public abstract void Send(byte[] data);

        public void ClearErrors()
        {
            lock (_errors)
            {
                _errors.Clear();
            }
        }

        public IEnumerable<ControllerError> GetErrors()
        {
            lock (_errors)
            {
                return _errors.ToList();
            }
        }

        protected void AddError(ControllerErrorType type, string description)
        {
            Logger.Warn(TAG, $"type:{type}, description:{description}");
            lock (_errors)
            {
                _errors.Add(new ControllerError(type, description));
            }
        }

        public virtual void Connect()
        {
        }

        public virtual void Disconnect()
        {
        }

        public virtual void Send(string message)
        {
        }

        public virtual void EnableBluetooth()
        {
        }

        public virtual bool IsBluetoothEnabled() => true;

        public virtual bool IsDiscovering() => false;

        public virtual bool IsPaired(string id) => false;

        public virtual void Pair(string id)
        {
        }

        public virtual void UnpairAll()
        {
        }

        public virtual bool CanWrite() => true;

        public virtual void Dispose()
        {
        }

        protected virtual void OnStartDiscovery()
        {
        }

        protected virtual void OnStopDiscovery()
        {
        }

        // Advertisements are offered through the IBridgeScanner of the platform, not here.
        protected void OnDiscovered(string id, string name, short rssi, byte[] serviceData = null)
        {
        }

        protected void OnAdapterStateChanged(bool on)
        {
            Logger.Info(TAG, $"on:{on}");
            if (!on)
            {
                AddError(ControllerErrorType.AdapterOff, "bluetooth adapter off");
            }
        }

        public void SetState(ConnectionState state)
        {
            Logger.Info(TAG, $"state:{state}");
            var tcs = _connectTcs;
            if (state == ConnectionState.Connected)
            {
                IsConnected = true;
                _connectTcs = null;
                tcs?.TrySetResult(true);
            }
            else if (state == ConnectionState.Disconnected)
            {
                IsConnected = false;
                _connectTcs = null;
                if (tcs != null)
                {
                    AddError(ControllerErrorType.ConnectFailed, $"connect to {Address} failed");
                    tcs.TrySetResult(false);
                }
            }
        }

        // The link went down: a connect in progress fails, an open connection is reported to the client.
        protected void OnPeripheralDisconnected()
        {
            Logger.Info(TAG, $"connecting:{IsConnecting}, connected:{IsConnected}");
            if (IsConnecting)
            {
                SetState(ConnectionState.Disconnected);
                return;
            }
            if (IsConnected)
            {
                IsConnected = false;
                _client?.OnPeripheralDisconnected(false);
            }
        }

        public void ProcessResponse(string response)
        {
            _client?.OnResponse(response);
        }
    }
}
