using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JaldaLin
{
    // What the app knows of a bridge while it runs (not saved): state, how it is reached, what it reported.
    public class BridgeRuntime : INotifyPropertyChanged
    {
        private BridgeState _state = BridgeState.Disconnected;
        private BatteryUpdateData _batteryUpdate;

        public event PropertyChangedEventHandler PropertyChanged;

        public BridgeState State
        {
            get => _state;
            set => Set(ref _state, value);
        }

        public BatteryUpdateData BatteryUpdate
        {
            get => _batteryUpdate;
            set => Set(ref _batteryUpdate, value);
        }

        public ProductKey ProdKey { get; set; }
        public BridgeConnectionMethod ConnectionMethod { get; set; }
        public string ConnectionAddress { get; set; }
        public BridgeConnectSource ConnectSource { get; set; }
        public BridgeScanFlags ScanFlags { get; set; }
        public short Rssi { get; set; }
        public uint Esp32Uuid { get; set; }
        public wifi_status_for_app_t WifiStatus { get; set; } = new wifi_status_for_app_t();
        public node_status_for_app_t NodeStatus { get; set; } = new node_status_for_app_t();
        public DateTime ChangedAt { get; private set; }

        public void UpdateChangedAt()
        {
            ChangedAt = DateTime.UtcNow;
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            UpdateChangedAt();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
