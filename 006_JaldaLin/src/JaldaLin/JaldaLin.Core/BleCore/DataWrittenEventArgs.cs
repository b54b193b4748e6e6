using System;

namespace JaldaLin.BleCore
{
    public class DataWrittenEventArgs : EventArgs
    {
        public DataWrittenEventArgs(ICharacteristic characteristic, PeripheralOperationStates status, byte[] data)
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
