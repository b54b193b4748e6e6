using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.Runtime;

namespace JaldaLin
{
    public class BluetoothAdminDroid : IBluetoothAdmin, SelmerelBluetoothBroadcastReceiver.IClient
    {
        private const string TAG = "Connection/BluetoothAdminDroid";

        private IBluetoothAdminClient _client;

        private BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;

        public void Init(IBluetoothAdminClient client, BluetoothAdminContext context)
        {
            Logger.Info(TAG);
            _client = client;
            SelmerelBluetoothBroadcastReceiver.Subscribe(this);
        }

        public IEnumerable<BridgeScan> GetPairedBridges()
        {
            return Adapter.BondedDevices
                .Where(d => SelmerelPeripheralHelper.GetSelmerelPeripheralProductKey(d.Name).ProdId != 0)
                .Select(d => new BridgeScan(d.Address, d.Name, BridgeScanFlags.Bluetooth, 0))
                .ToList();
        }

        public bool IsPaired(string address)
        {
            return Adapter.BondedDevices.Any(d => string.Equals(d.Address, address, StringComparison.OrdinalIgnoreCase));
        }

        // Android has no public unpair: removeBond() is hidden.
        public Task<bool> Unpair2(string address)
        {
            Logger.Info(TAG);
            var device = Adapter.GetRemoteDevice(address);
            var result = JNIEnv.CallBooleanMethod(device.Handle, JNIEnv.GetMethodID(device.Class.Handle, "removeBond", "()Z"));
            return Task.FromResult(result);
        }

        public bool IsUnpairSupported() => true;

        public bool IsBluetoothEnabled() => Adapter.IsEnabled;

        public void EnableBluetooth()
        {
            Logger.Info(TAG);
            Adapter.Enable();
        }

        void SelmerelBluetoothBroadcastReceiver.IClient.HandleBroadcast(string action, int state, BluetoothDevice device, short rssi)
        {
            if (action == BluetoothAdapter.ActionStateChanged && (state == (int)State.On || state == (int)State.Off))
            {
                _client?.OnControllerAdapterStateChanged(state == (int)State.On);
            }
        }
    }
}
