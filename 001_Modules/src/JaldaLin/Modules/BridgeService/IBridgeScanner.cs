using System;

namespace JaldaLin
{
    public interface IBridgeScanner
    {
        void StartScan(Action<BridgeScan> discovered);

        void StopScan();

        bool IsAvailable();

        bool IsScanning();
    }
}
