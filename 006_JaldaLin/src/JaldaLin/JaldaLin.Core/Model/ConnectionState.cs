/*
 * NotPaired is zero, and Connecting is 4, numerically after Connected at 3.
 */
namespace JaldaLin
{
    public enum ConnectionState
    {
        NotPaired = 0,
        Offline,
        Disconnected,
        Connected,
        Connecting,
    }
}
