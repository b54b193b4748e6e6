namespace JaldaLin
{
    // Offers the app's own simulated bridge (BridgeService connects it through SimController).
    public class BridgeScannerSimulation : BridgeScanner
    {
        public const string SimulationId = "SIMULATION";
        public const string SimulationName = "AsteraBox Simulation";

        private bool _scanning;

        public BridgeScannerSimulation(BridgeScanFlags flags) : base(flags)
        {
        }

        public override bool IsScanning() => _scanning;

        protected override void OnScanStart()
        {
            _scanning = true;
            Report(new BridgeScan(SimulationId, SimulationName, BridgeScanFlags.Simulation | BridgeScanFlags.Bluetooth, -40));
        }

        protected override void OnScanStop()
        {
            _scanning = false;
        }
    }
}
