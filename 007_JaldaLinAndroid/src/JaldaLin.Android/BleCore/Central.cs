using System;
using System.Linq;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using AndroidApp = Android.App.Application;
using ParcelUuid = Android.OS.ParcelUuid;

[assembly: Xamarin.Forms.Dependency(typeof(JaldaLin.BleCore.Droid.CentralFactory))]

namespace JaldaLin.BleCore.Droid
{
    public class Central : ICentral
    {
        private const string TAG = "BleCore/Central";

        private readonly string _descriptorUuid;
        private readonly ParcelUuid _serviceDataUuid;
        private readonly CentralScanCallback _scanCallback;
        private bool _discovering;

        public Central(string descriptorUuid, string serviceUuid = null)
        {
            Logger.Info(TAG, $"descriptorUuid:{descriptorUuid}, serviceUuid:{serviceUuid}");
            _descriptorUuid = descriptorUuid;
            _serviceDataUuid = serviceUuid == null ? null : ParcelUuid.FromString(serviceUuid);
            _scanCallback = new CentralScanCallback(this);
            var filter = new IntentFilter();
            filter.AddAction(BluetoothAdapter.ActionStateChanged);
            AndroidApp.Context.RegisterReceiver(new AdapterActionStateChangedBroadcastReceiver(this), filter);
        }

        private BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;

        public event EventHandler<AdvertiseEventArgs> PeripheralDiscovered;
        public event Action StateChanged;

        public bool IsDiscovering => _discovering;

        public void StartScan()
        {
            StartScan(null);
        }

        public void StartScan(string[] uuids)
        {
            Logger.Info(TAG);
            if (_discovering)
            {
                return;
            }
            _discovering = true;
            Adapter.BluetoothLeScanner.StartScan(_scanCallback);
        }

        public void StopScan()
        {
            Logger.Info(TAG);
            if (!_discovering)
            {
                return;
            }
            _discovering = false;
            Adapter.BluetoothLeScanner.StopScan(_scanCallback);
        }

        public bool Enable() => Adapter.Enable();

        public bool Disable() => Adapter.Disable();

        public bool IsEnabled() => Adapter.IsEnabled;

        public void UnpairAll(Func<string, bool> predicate)
        {
            Logger.Info(TAG);
            foreach (var device in Adapter.BondedDevices.Where(d => predicate(d.Name)))
            {
                Android.Runtime.JNIEnv.CallBooleanMethod(device.Handle, Android.Runtime.JNIEnv.GetMethodID(device.Class.Handle, "removeBond", "()Z"));
            }
        }

        public bool IsPaired(string id)
        {
            return Adapter.BondedDevices.Any(d => string.Equals(d.Address, id, StringComparison.OrdinalIgnoreCase));
        }

        public void Pair(string id)
        {
            Logger.Info(TAG, $"id:{id}");
            Adapter.GetRemoteDevice(id).CreateBond();
        }

        public IPeripheral CreatePeripheral(string id)
        {
            var device = Adapter.GetRemoteDevice(id);
            return new Peripheral(this, device.Address, device.Name, _descriptorUuid);
        }

        internal void StateChangedHandler()
        {
            Logger.Info(TAG);
            StateChanged?.Invoke();
        }

        private void OnScanResult(ScanResult result)
        {
            byte[] serviceData = null;
            if (_serviceDataUuid != null)
            {
                result.ScanRecord?.ServiceData?.TryGetValue(_serviceDataUuid, out serviceData);
            }
            var peripheral = new Peripheral(this, result.Device.Address, result.ScanRecord?.DeviceName ?? result.Device.Name, _descriptorUuid);
            PeripheralDiscovered?.Invoke(this, new AdvertiseEventArgs { Peripheral = peripheral, Rssi = result.Rssi, ServiceData = serviceData });
        }

        private class CentralScanCallback : ScanCallback
        {
            private readonly Central _central;

            public CentralScanCallback(Central central)
            {
                _central = central;
            }

            public override void OnScanResult(ScanCallbackType callbackType, ScanResult result)
            {
                _central.OnScanResult(result);
            }
        }
    }
}
