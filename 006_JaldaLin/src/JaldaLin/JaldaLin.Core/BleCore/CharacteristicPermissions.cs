/*
 * Characteristic access rights, each a distinct bit, so values can be combined with OR.
 */
namespace JaldaLin.BleCore
{
    public enum CharacteristicPermissions
    {
        Readable = 1,
        Writeable = 2,
        ReadEncryptionRequired = 4,
        WriteEncryptionRequired = 8,
    }
}
