namespace JaldaLin
{
    // The bridge the app is connected to, and what its firmware can do.
    public class BridgeData
    {
        public static BridgeData Current { get; } = new BridgeData();

        public Bridge CurrentBridge { get; set; }

        public FirmwareVersion FirmwareVersion { get; set; } = new FirmwareVersion();

        public bool IsConnected => CurrentBridge != null;

        public ProductKey GetCurrentBridgeProdKey() => CurrentBridge?.Runtime.ProdKey ?? ProductKey.None;

        public bool IsSimulation() => CurrentBridge?.Simulation == true;

        public bool IsBox() => IsConnected && ProductId.IsBox(GetCurrentBridgeProdKey());

        public bool IsLight() => IsConnected && ProductId.IsLight(GetCurrentBridgeProdKey());

        public bool IsEsp32() => IsConnected && ProductId.IsEsp32(GetCurrentBridgeProdKey());

        public bool IsArtWifi() => IsConnected && CurrentBridge.CanWifi();

        // The connected bridge's firmware is at least v1.v2.v3.
        public bool CheckFirmwareVersion(int v1, int v2, int v3)
        {
            return IsConnected && FirmwareVersion != null && FirmwareVersion.Valid && FirmwareVersion.CompareTo(new FirmwareVersion(v1, v2, v3)) >= 0;
        }

        public bool CheckFirmwareVersion_5_12_0() => CheckFirmwareVersion(5, 12, 0);

        public bool CheckFirmwareVersion_5_14_0() => CheckFirmwareVersion(5, 14, 0);

        public bool CheckFirmwareVersion_5_15_42() => CheckFirmwareVersion(5, 15, 42);
    }
}
