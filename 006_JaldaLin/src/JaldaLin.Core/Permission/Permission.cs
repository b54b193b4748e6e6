/*
 * Lists the permissions the permission contract works with; Unknown is zero, so it is the default
 * value.
 */
namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown = 0x0000,

        Location = 0x0001,

        Storage = 0x0002,

        LocationAlways = 0x0003,

        LocationWhenInUse = 0x0004,

        Bluetooth = 0x0005,

        BluetoothAdmin = 0x0006
    }
}
