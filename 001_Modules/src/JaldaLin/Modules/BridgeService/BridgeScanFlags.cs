using System;

namespace JaldaLin
{
    // One set for the app (001) and the platform scanners (007): what the user asks for is what the factory builds.
    [Flags]
    public enum BridgeScanFlags
    {
        None = 0,
        EssentialBleOnly = 1 << 0,
        EssentialBleAll = 1 << 1,
        EssentialBleAllStandard = 1 << 2,
        EssentialBleInvisibles = 1 << 3,
        WifiNetwork = 1 << 4,
        WifiAccessPoint = 1 << 5,
        WifiDirect = 1 << 6,
        Simulation = 1 << 7,
        Clasp = 1 << 8,
        Box = 1 << 9,
        LunaBox = 1 << 10,
        FirmwareUpdate = 1 << 11,
        ManualAddress = 1 << 12,
        WifiPair = 1 << 13,
        Bluetooth = EssentialBleOnly,
        Ble = EssentialBleAll,
        ArtNet = WifiNetwork,
        UDP = Simulation,
        Wifi = WifiNetwork | WifiAccessPoint,
    }
}
