using System;

namespace JaldaLin.BleCore
{
    public class ConnectionChangedEventArgs : EventArgs
    {
        public ConnectionChangedEventArgs(IPeripheral peripheral, PeripheralOperationStates status, ConnectionStates state)
        {
            Peripheral = peripheral;
            Status = status;
            State = state;
        }

        public IPeripheral Peripheral { get; }
        public PeripheralOperationStates Status { get; }
        public ConnectionStates State { get; }
    }
}
