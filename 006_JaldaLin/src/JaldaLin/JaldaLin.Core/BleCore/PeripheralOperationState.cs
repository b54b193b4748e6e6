/*
 * Operation outcomes stored as uint codes. OperationFailed is an alias of Failure (0x0101), and
 * Timeout at 0x10000000 sits far above every other code.
 */
namespace JaldaLin.BleCore
{
    public enum PeripheralOperationStates : uint
    {
        Success = 0x0000,

        ReadNotPermitted    = 0x0002,
        WriteNotPermitted   = 0x0003,
        InsufficientAuthentication  = 0x0005,

        RequestNotSupported         = 0x0006,
        InvalidOffset               = 0x0007,
        InvalidAttributeLength      = 0x000D,
        InsufficientEncryption      = 0x000F,

        Failure = 0x0101,
        OperationFailed = Failure,
        Timeout = 0x10000000
    }
}
