using System;
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;
using Java.Util;

namespace JaldaLin
{
    /// <summary>The phone as a GATT server for pass-on control: one service with the characteristic a giving phone
    /// writes the setup to, advertised under the phone's name.</summary>
    public class BleServer_android : IBleServer
    {
        private const string TAG = "PassControlLogging/BleServer_android";

        private string _rxCharacteristicId;
        private string _serviceId;
        private string _descriptorId;
        private BluetoothGattServer _server;
        private Callback _advertiseCallback;

        public event Action<bool> StateChanged;

        public event Action<byte[]> DataReceived;

        public void Init(string rxCharacteristicId, string serviceId, string descriptorId)
        {
            _rxCharacteristicId = rxCharacteristicId;
            _serviceId = serviceId;
            _descriptorId = descriptorId;
        }

        public void StartAdvertising(string name)
        {
            Logger.Info(TAG, $"name:{name}");
            var adapter = BluetoothAdapter.DefaultAdapter;
            var advertiser = adapter?.BluetoothLeAdvertiser;
            if (advertiser == null)
            {
                Logger.Warn(TAG, "LE advertising is not supported on this phone");
                return;
            }
            StopAdvertising();

            var manager = (BluetoothManager)Android.App.Application.Context.GetSystemService(Context.BluetoothService);
            _server = manager.OpenGattServer(Android.App.Application.Context, new ServerCallback(this));
            var service = new BluetoothGattService(UUID.FromString(_serviceId), GattServiceType.Primary);
            service.AddCharacteristic(new BluetoothGattCharacteristic(UUID.FromString(_rxCharacteristicId),
                GattProperty.Write | GattProperty.WriteNoResponse, GattPermission.Write));
            _server.AddService(service);

            var settings = new AdvertiseSettings.Builder().SetConnectable(true).Build();
            var data = new AdvertiseData.Builder()
                .SetIncludeDeviceName(true)
                .AddServiceUuid(new ParcelUuid(UUID.FromString(_serviceId)))
                .Build();
            _advertiseCallback = new Callback();
            advertiser.StartAdvertising(settings, data, _advertiseCallback);
        }

        public void StopAdvertising()
        {
            Logger.Info(TAG);
            if (_advertiseCallback != null)
            {
                BluetoothAdapter.DefaultAdapter?.BluetoothLeAdvertiser?.StopAdvertising(_advertiseCallback);
                _advertiseCallback = null;
            }
            _server?.Close();
            _server = null;
        }

        private class Callback : AdvertiseCallback
        {
            public override void OnStartSuccess(AdvertiseSettings settingsInEffect)
            {
                Logger.Info(TAG, "advertising");
            }

            public override void OnStartFailure(AdvertiseFailure errorCode)
            {
                Logger.Warn(TAG, $"advertising failed:{errorCode}");
            }
        }

        private class ServerCallback : BluetoothGattServerCallback
        {
            private readonly BleServer_android _owner;

            public ServerCallback(BleServer_android owner)
            {
                _owner = owner;
            }

            public override void OnConnectionStateChange(BluetoothDevice device, ProfileState status, ProfileState newState)
            {
                Logger.Info(TAG, $"device:{device}, state:{newState}");
                _owner.StateChanged?.Invoke(newState == ProfileState.Connected);
            }

            public override void OnCharacteristicWriteRequest(BluetoothDevice device, int requestId, BluetoothGattCharacteristic characteristic,
                bool preparedWrite, bool responseNeeded, int offset, byte[] value)
            {
                if (responseNeeded)
                {
                    _owner._server?.SendResponse(device, requestId, GattStatus.Success, offset, value);
                }
                _owner.DataReceived?.Invoke(value);
            }
        }
    }
}
