// Stand-in for Xamarin.Android's LE peripheral role: Android.Bluetooth.BluetoothManager with its GATT server, and
// Android.Bluetooth.LE's advertiser. The simulated phone has no peripheral role (as many phones): the adapter's
// BluetoothLeAdvertiser is null, so nothing advertises and no central connects to a GATT server.
using System.Collections.Generic;
using Android.Content;

namespace Android.Bluetooth
{
    public enum GattServiceType
    {
        Primary = 0,
        Secondary = 1
    }

    public class BluetoothManager : Java.Lang.Object
    {
        public BluetoothAdapter Adapter => BluetoothAdapter.DefaultAdapter;

        public BluetoothGattServer OpenGattServer(Context context, BluetoothGattServerCallback callback) => new BluetoothGattServer(callback);
    }

    public abstract class BluetoothGattServerCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothDevice device, ProfileState status, ProfileState newState) { }
        public virtual void OnCharacteristicWriteRequest(BluetoothDevice device, int requestId, BluetoothGattCharacteristic characteristic, bool preparedWrite, bool responseNeeded, int offset, byte[] value) { }
    }

    public class BluetoothGattServer : Java.Lang.Object
    {
        private readonly List<BluetoothGattService> _services = new List<BluetoothGattService>();

        internal BluetoothGattServer(BluetoothGattServerCallback callback)
        {
        }

        public IList<BluetoothGattService> Services => _services;

        public bool AddService(BluetoothGattService service)
        {
            _services.Add(service);
            return true;
        }

        // No central is ever connected, so there is no one to answer.
        public bool SendResponse(BluetoothDevice device, int requestId, GattStatus status, int offset, byte[] value) => false;

        public void Close()
        {
            _services.Clear();
        }
    }
}

namespace Android.Bluetooth.LE
{
    public enum AdvertiseFailure
    {
        DataTooLarge = 1,
        TooManyAdvertisers = 2,
        AlreadyStarted = 3,
        InternalError = 4,
        FeatureUnsupported = 5
    }

    public abstract class AdvertiseCallback : Java.Lang.Object
    {
        public virtual void OnStartSuccess(AdvertiseSettings settingsInEffect) { }
        public virtual void OnStartFailure(AdvertiseFailure errorCode) { }
    }

    public class AdvertiseSettings : Java.Lang.Object
    {
        public bool IsConnectable { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly AdvertiseSettings _settings = new AdvertiseSettings();

            public Builder SetConnectable(bool connectable)
            {
                _settings.IsConnectable = connectable;
                return this;
            }

            public AdvertiseSettings Build() => _settings;
        }
    }

    public class AdvertiseData : Java.Lang.Object
    {
        public bool IncludeDeviceName { get; private set; }
        public IList<Android.OS.ParcelUuid> ServiceUuids { get; } = new List<Android.OS.ParcelUuid>();

        public class Builder : Java.Lang.Object
        {
            private readonly AdvertiseData _data = new AdvertiseData();

            public Builder SetIncludeDeviceName(bool include)
            {
                _data.IncludeDeviceName = include;
                return this;
            }

            public Builder AddServiceUuid(Android.OS.ParcelUuid uuid)
            {
                _data.ServiceUuids.Add(uuid);
                return this;
            }

            public AdvertiseData Build() => _data;
        }
    }

    // Never handed out by the stand-in's adapter (no peripheral role).
    public class BluetoothLeAdvertiser : Java.Lang.Object
    {
        private BluetoothLeAdvertiser()
        {
        }

        public void StartAdvertising(AdvertiseSettings settings, AdvertiseData data, AdvertiseCallback callback)
        {
            callback.OnStartFailure(AdvertiseFailure.FeatureUnsupported);
        }

        public void StopAdvertising(AdvertiseCallback callback)
        {
        }
    }
}
