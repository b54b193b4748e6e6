using System;

namespace JaldaLin
{
    [Flags]
    public enum WifiMode
    {
        Off = 0,
        Ap = 1 << 0,
        Client = 1 << 1,
        Connected = 1 << 2,
        Offline = 1 << 3,
    }
}
