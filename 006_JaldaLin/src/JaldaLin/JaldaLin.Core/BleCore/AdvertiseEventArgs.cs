using System;

namespace JaldaLin.BleCore
{
    public class AdvertiseEventArgs : EventArgs
    {
        public IPeripheral Peripheral { get; set; }
        public int Rssi { get; set; }
        public byte[] ServiceData { get; set; }
    }
}
