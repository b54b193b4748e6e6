/*
 * Marks a read request for a characteristic and adds nothing beyond the base.
 */
namespace JaldaLin.BleCore.Droid
{
    class CharacteristicReadDataTask : CharacterisitcTask
    {
        public CharacteristicReadDataTask(ICharacteristic characteristic)
            : base(characteristic)
        {
        }

    }
}
