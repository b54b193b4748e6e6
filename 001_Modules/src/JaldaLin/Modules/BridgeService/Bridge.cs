using System;
using Newtonsoft.Json;

namespace JaldaLin
{
    // A bridge the user has met: what is saved of it (paired_devices) and its runtime state.
    public class Bridge
    {
        private const string TAG = "Connection/Bridge";

        public Bridge()
        {
        }

        public Bridge(string id, string name, BridgeScanFlags flags, short rssi)
        {
            Identifier = id;
            Name = name;
            Simulation = flags.HasFlag(BridgeScanFlags.Simulation);
            Runtime.ScanFlags = flags;
            Runtime.Rssi = rssi;
        }

        public event Action<BridgeChange> Changed;

        public string Identifier { get; set; }

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                Runtime.ProdKey = SelmerelPeripheralHelper.GetSelmerelPeripheralProductKey(value);
            }
        }
        private string _name;

        public string Label { get; set; }
        public string BluetoothAddress { get; set; }
        public string NetworkAddress { get; set; }
        public string ApiKey { get; set; }
        public bool Simulation { get; set; }
        public BridgeConnectionMethod LastConnectionMethod { get; set; }
        public bool SaveRadioPin { get; set; }
        public int SavedRadioPin { get; set; }
        public long Reminder { get; set; }

        [JsonIgnore]
        public BridgeRuntime Runtime { get; } = new BridgeRuntime();

        public bool CanBluetooth() => Simulation || !string.IsNullOrEmpty(BluetoothAddress) || Runtime.ScanFlags.HasFlag(BridgeScanFlags.Bluetooth);

        public bool CanWifi() => !Simulation && (ProductId.IsBox(Runtime.ProdKey) || !string.IsNullOrEmpty(NetworkAddress));

        public void SetLastConnectionMethod(BridgeConnectionMethod method)
        {
            LastConnectionMethod = method;
        }

        public void OnBeginConnecting() => SetState(BridgeState.Connecting, BridgeState.Disconnected | BridgeState.Failed);

        public void OnEndConnecting(bool connected)
        {
            Logger.Info(TAG, $"connected:{connected}");
            if (connected)
            {
                LastConnectionMethod = Runtime.ConnectionMethod;
                SetState(BridgeState.Connected | BridgeState.Paired, BridgeState.Connecting | BridgeState.Discovered);
            }
            else
            {
                SetState(BridgeState.Disconnected | BridgeState.Failed, BridgeState.Connecting);
            }
        }

        public void OnBeginDisconnecting() => SetState(BridgeState.Disconnecting, 0);

        public void OnEndDisconnecting() => SetState(0, BridgeState.Disconnecting);

        public void OnDisconnected() => SetState(BridgeState.Disconnected, BridgeState.Connected | BridgeState.Connecting);

        public void OnWifiDiscovering() => SetState(BridgeState.Wifi, 0);

        public void OnWifiDiscovered() => SetState(0, BridgeState.Wifi);

        private void SetState(BridgeState add, BridgeState remove)
        {
            Runtime.State = (Runtime.State & ~remove) | add;
            Changed?.Invoke(BridgeChange.State);
        }

        public override string ToString()
        {
            return $"[Name:{Name}, Id:{Identifier}, State:{Runtime.State}, Method:{Runtime.ConnectionMethod}, Simulation:{Simulation}]";
        }
    }
}
