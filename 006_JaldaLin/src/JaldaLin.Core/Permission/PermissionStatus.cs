/*
 * Lists permission outcomes; Denied, not Unknown, is zero and therefore the default value.
 */
namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Denied = 0x0000,

        Disabled = 0x0001,

        Granted = 0x0002,

        Restricted = 0x0003,

        Unknown = 0x0004
    }
}
