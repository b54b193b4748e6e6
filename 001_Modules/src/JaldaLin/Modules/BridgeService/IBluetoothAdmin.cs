using System.Collections.Generic;
using System.Threading.Tasks;

namespace JaldaLin
{
    public interface IBluetoothAdmin
    {
        void Init(IBluetoothAdminClient client, BluetoothAdminContext context);

        IEnumerable<BridgeScan> GetPairedBridges();

        bool IsPaired(string address);

        Task<bool> Unpair2(string address);

        bool IsUnpairSupported();

        bool IsBluetoothEnabled();

        void EnableBluetooth();
    }
}
