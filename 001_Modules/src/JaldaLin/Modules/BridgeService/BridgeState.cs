using System;

namespace JaldaLin
{
    [Flags]
    public enum BridgeState
    {
        None = 0,
        Discovered = 1 << 0,
        Paired = 1 << 1,
        Unpaired = 1 << 2,
        Pairing = 1 << 3,
        Connecting = 1 << 4,
        Connected = 1 << 5,
        Disconnecting = 1 << 6,
        Disconnected = 1 << 7,
        Reboot = 1 << 8,
        Wifi = 1 << 9,
        Upgrading = 1 << 10,
        Paused = 1 << 11,
        Failed = 1 << 12,
        Build = 1 << 13,
        DISCOVERED = Discovered,
        PAIRING = Pairing,
        CONNECTING = Connecting,
        CONNECTED = Connected,
        DISCONNECTING = Disconnecting,
        DISCONNECTED = Disconnected,
        WIFI = Wifi,
    }
}
