/*
 * Pairs a characteristic with the bytes to write to it. The array is stored as given, not copied.
 */
namespace JaldaLin.BleCore.Droid
{
    class CharacteristicWriteDataTask : CharacterisitcTask
    {
        public CharacteristicWriteDataTask(ICharacteristic characteristic, byte[] data)
            :base(characteristic)
        {
            Data = data;
        }
        public byte[] Data { get; private set; }
    }
}
