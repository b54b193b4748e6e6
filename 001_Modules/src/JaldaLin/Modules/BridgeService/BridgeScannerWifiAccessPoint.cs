namespace JaldaLin
{
    public abstract class BridgeScannerWifiAccessPoint : BridgeScanner
    {
        protected BridgeScannerWifiAccessPoint() : base(BridgeScanFlags.WifiAccessPoint)
        {
        }

        public override bool IsScanning() => false;
    }
}
