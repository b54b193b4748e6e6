using System;

namespace JaldaLin.BleCore
{
    public class NotificationReceivedEventArgs : EventArgs
    {
        public NotificationReceivedEventArgs(ICharacteristic characteristic, PeripheralOperationStates status, byte[] data)
        {
            Characteristic = characteristic;
            Status = status;
            Data = data;
        }

        public ICharacteristic Characteristic { get; }
        public PeripheralOperationStates Status { get; }
        public byte[] Data { get; }
    }
}
