// Stand-in for Xamarin.Android's Android.Bluetooth.LE: the LE scanner reports the advertisements of the simulated
// bridges in range (SimDevice.SimWorld.Current): name, address, rssi and service data under 0x2A8C, about once a second.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using SimDevice;

namespace Android.Bluetooth.LE
{
    public enum ScanCallbackType
    {
        AllMatches = 1
    }

    public enum ScanFailure
    {
        AlreadyStarted = 1,
        ApplicationRegistrationFailed = 2,
        InternalError = 3,
        FeatureUnsupported = 4
    }

    public abstract class ScanCallback : Java.Lang.Object
    {
        public virtual void OnScanResult(ScanCallbackType callbackType, ScanResult result) { }
        public virtual void OnScanFailed(ScanFailure errorCode) { }
    }

    public class ScanRecord : Java.Lang.Object
    {
        internal ScanRecord(string deviceName, IDictionary<ParcelUuid, byte[]> serviceData, IList<ParcelUuid> serviceUuids)
        {
            DeviceName = deviceName;
            ServiceData = serviceData;
            ServiceUuids = serviceUuids;
        }

        public string DeviceName { get; }
        public IDictionary<ParcelUuid, byte[]> ServiceData { get; }
        public IList<ParcelUuid> ServiceUuids { get; }
    }

    public class ScanResult : Java.Lang.Object
    {
        internal ScanResult(BluetoothDevice device, int rssi, ScanRecord scanRecord)
        {
            Device = device;
            Rssi = rssi;
            ScanRecord = scanRecord;
        }

        public BluetoothDevice Device { get; }
        public int Rssi { get; }
        public ScanRecord ScanRecord { get; }
    }

    public class BluetoothLeScanner : Java.Lang.Object
    {
        private const int IntervalMs = 1000;

        private readonly Dictionary<ScanCallback, CancellationTokenSource> _scans = new Dictionary<ScanCallback, CancellationTokenSource>();

        public void StartScan(ScanCallback callback)
        {
            var cts = new CancellationTokenSource();
            lock (_scans)
            {
                if (_scans.ContainsKey(callback))
                {
                    Task.Run(() => callback.OnScanFailed(ScanFailure.AlreadyStarted));
                    return;
                }
                _scans[callback] = cts;
            }
            Task.Run(async () =>
            {
                try
                {
                    while (true)
                    {
                        await Task.Delay(100, cts.Token);
                        var radioOn = BluetoothAdapter.DefaultAdapter.IsEnabled;
                        foreach (var bridge in SimWorld.Current.Bridges.Where(b => radioOn && b.PoweredOn))
                        {
                            if (cts.IsCancellationRequested)
                            {
                                return;
                            }
                            callback.OnScanResult(ScanCallbackType.AllMatches, Advertisement(bridge));
                        }
                        await Task.Delay(IntervalMs, cts.Token);
                    }
                }
                catch (TaskCanceledException)
                {
                }
            });
        }

        public void StopScan(ScanCallback callback)
        {
            lock (_scans)
            {
                if (_scans.Remove(callback, out var cts))
                {
                    cts.Cancel();
                }
            }
        }

        private static ScanResult Advertisement(SimBridge bridge)
        {
            var serviceData = new Dictionary<ParcelUuid, byte[]>
            {
                [ParcelUuid.FromString(SimBridge.ServiceDataUuid)] = bridge.ServiceData
            };
            var serviceUuids = new List<ParcelUuid> { ParcelUuid.FromString(bridge.ServiceUuid) };
            var record = new ScanRecord(bridge.Name, serviceData, serviceUuids);
            return new ScanResult(new BluetoothDevice(bridge.Address), bridge.Rssi, record);
        }
    }
}
