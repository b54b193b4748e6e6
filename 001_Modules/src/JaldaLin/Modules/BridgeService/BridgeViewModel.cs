using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JaldaLin
{
    // A bridge as the bridge lists show it.
    public class BridgeViewModel : INotifyPropertyChanged
    {
        public BridgeViewModel(Bridge bridge)
        {
            Bridge = bridge;
            Runtime.PropertyChanged += (s, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ChangedAt)));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // BridgeView binds it: a change of the bridge's state redraws the view.
        public DateTime ChangedAt => Runtime.ChangedAt;

        public Bridge Bridge { get; }
        public BridgeRuntime Runtime => Bridge.Runtime;
        public string Name => Bridge.Name;
        public string Label => string.IsNullOrEmpty(Bridge.Label) ? Bridge.Name : Bridge.Label;
        public bool CanBluetooth => Bridge.CanBluetooth();
        public bool CanWifi => Bridge.CanWifi();
        public BridgeConnectionMethod ConnectionMethod => Runtime.ConnectionMethod;
        public uint Esp32Uuid => Runtime.Esp32Uuid;
        public ProductKey ProdKey => Runtime.ProdKey;
        public int SavedRadioPin => Bridge.SavedRadioPin;
        public bool SaveRadioPin => Bridge.SaveRadioPin;
        public bool LongConnecting => Runtime.State.HasFlag(BridgeState.Connecting) && Runtime.ConnectionMethod == BridgeConnectionMethod.Wifi;
        public bool AvailableOnBT { get; set; }
        public bool AvailableOnWifi { get; set; }
        public bool AvailableOnAP { get; set; }

        public string FormatAvailableOn()
        {
            var ways = new List<string>();
            if (AvailableOnBT) ways.Add("Bluetooth");
            if (AvailableOnWifi) ways.Add("WIFI");
            if (AvailableOnAP) ways.Add("WIFI AP");
            return string.Join(", ", ways);
        }

        public override string ToString() => Bridge.ToString();
    }
}
