using System;

namespace JaldaLin.BleCore
{
    public class RssiReadEventArgs : EventArgs
    {
        public RssiReadEventArgs(IPeripheral peripheral, int rssi, PeripheralOperationStates status)
        {
            Peripheral = peripheral;
            Rssi = rssi;
            Status = status;
        }

        public IPeripheral Peripheral { get; }
        public int Rssi { get; }
        public PeripheralOperationStates Status { get; }
    }
}
