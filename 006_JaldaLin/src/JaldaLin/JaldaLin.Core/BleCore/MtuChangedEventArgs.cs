using System;

namespace JaldaLin.BleCore
{
    public class MtuChangedEventArgs : EventArgs
    {
        public MtuChangedEventArgs(int mtu, PeripheralOperationStates status)
        {
            Mtu = mtu;
            Status = status;
        }

        public int Mtu { get; }
        public PeripheralOperationStates Status { get; }
    }
}
