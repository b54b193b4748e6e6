using System;

namespace JaldaLin.BleCore
{
    public class NotificationChangedEventArgs : EventArgs
    {
        public NotificationChangedEventArgs(ICharacteristic characteristic, PeripheralOperationStates status)
        {
            Characteristic = characteristic;
            Status = status;
        }

        public ICharacteristic Characteristic { get; }
        public PeripheralOperationStates Status { get; }
    }
}
