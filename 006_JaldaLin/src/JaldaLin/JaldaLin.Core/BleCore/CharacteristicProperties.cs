/*
 * Bit flags for what a characteristic supports; because of [Flags], a combined value such as Read
 * | Notify (2 + 16 = 18) prints as both names.
 */
using System;

namespace JaldaLin.BleCore
{
    [Flags]
    public enum CharacteristicProperties
    {
        Broadcast = 1,
        Read = 2,
        WriteWithoutResponse = 4,
        Write = 8,
        Notify = 16,
        Indicate = 32,
        AuthenticatedSignedWrites = 64,
        ExtendedProperties = 128,
        NotifyEncryptionRequired = 256,
        IndicateEncryptionRequired = 512
    }
}
