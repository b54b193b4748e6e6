/*
 * Abstract base that holds the characteristic a derived task targets, set once at construction.
 */
namespace JaldaLin.BleCore.Droid
{
    abstract class CharacterisitcTask
    {
        protected CharacterisitcTask(ICharacteristic characteristic)
        {
            Characteristic = characteristic;
        }
        public ICharacteristic Characteristic { get; private set; }
    }
}
