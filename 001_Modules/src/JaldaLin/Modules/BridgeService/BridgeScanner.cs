using System;

namespace JaldaLin
{
    public abstract class BridgeScanner : IBridgeScanner
    {
        private const string TAG = "Connection/BridgeScanner";

        private Action<BridgeScan> _discovered;

        protected BridgeScanner(BridgeScanFlags flags)
        {
            Flags = flags;
        }

        protected BridgeScanFlags Flags { get; }

        public void StartScan(Action<BridgeScan> discovered)
        {
            Logger.Info(TAG, $"flags:{Flags}");
            _discovered = discovered;
            OnScanStart();
        }

        public void StopScan()
        {
            Logger.Info(TAG, $"flags:{Flags}");
            OnScanStop();
            _discovered = null;
        }

        public virtual bool IsAvailable() => true;

        public abstract bool IsScanning();

        protected abstract void OnScanStart();

        protected abstract void OnScanStop();

        // A Bluetooth device: offered if it has a name the app knows as a bridge (any name when scanning for peers).
        protected void OnDiscovery2(string id, string name, byte[] serviceData, short rssi)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(name))
            {
                return;
            }
            if (!Flags.HasFlag(BridgeScanFlags.EssentialBleAll) && SelmerelPeripheralHelper.GetSelmerelPeripheralProductKey(name).ProdId == 0)
            {
                return;
            }
            Report(new BridgeScan(id, name, BridgeScanFlags.Bluetooth, rssi));
        }

        // A Wi-Fi access point: offered if its SSID is a bridge's name.
        protected void OnNetworkFound(string ssid)
        {
            if (SelmerelPeripheralHelper.GetSelmerelPeripheralProductKey(ssid).ProdId == 0)
            {
                return;
            }
            Report(new BridgeScan(ssid, ssid, BridgeScanFlags.WifiAccessPoint, 0));
        }

        protected void Report(BridgeScan scan)
        {
            _discovered?.Invoke(scan);
        }
    }
}
