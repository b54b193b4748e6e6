using System;

namespace JaldaLin.BleCore
{
    public class ServicesDiscoveredEventArgs : EventArgs
    {
        public ServicesDiscoveredEventArgs(PeripheralOperationStates status)
        {
            Status = status;
        }

        public PeripheralOperationStates Status { get; }
    }
}
