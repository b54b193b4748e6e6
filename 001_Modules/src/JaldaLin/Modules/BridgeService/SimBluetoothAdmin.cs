using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JaldaLin
{
    // The Bluetooth admin of a virtual device (emulator): no radio, nothing paired, always on.
    public class SimBluetoothAdmin : IBluetoothAdmin
    {
        private const string TAG = "Connection/SimBluetoothAdmin";

        private IBluetoothAdminClient _client;

        public void Init(IBluetoothAdminClient client, BluetoothAdminContext context)
        {
            Logger.Info(TAG);
            _client = client;
        }

        public IEnumerable<BridgeScan> GetPairedBridges() => Enumerable.Empty<BridgeScan>();

        public bool IsPaired(string address) => false;

        public Task<bool> Unpair2(string address) => Task.FromResult(true);

        public bool IsUnpairSupported() => true;

        public bool IsBluetoothEnabled() => true;

        public void EnableBluetooth()
        {
            _client?.OnControllerAdapterStateChanged(true);
        }
    }
}
