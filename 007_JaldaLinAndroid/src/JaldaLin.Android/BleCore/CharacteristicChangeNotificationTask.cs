/*
 * Carries a characteristic together with the requested on or off state for its notifications.
 */
namespace JaldaLin.BleCore.Droid
{
    class CharacteristicChangeNotificationTask : CharacterisitcTask
    {
        public CharacteristicChangeNotificationTask(ICharacteristic characteristic, bool enable)
            :base(characteristic)
        {
            Enable = enable;
        }
        public bool Enable { get; private set; }
    }
}
