// Stand-in for Xamarin.Android's Android.Bluetooth: adapter, remote device, GATT client, classic RFCOMM socket.
// There is no radio: the remote devices are the simulated bridges of stubs/Device (SimDevice.SimWorld.Current);
// GATT operations and the socket stream go to them, and their answers come back through the app's callback.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using SimDevice;

namespace Android.Bluetooth
{
    public enum State
    {
        Off = 10,
        TurningOn = 11,
        On = 12,
        TurningOff = 13
    }

    public enum Bond
    {
        None = 10,
        Bonding = 11,
        Bonded = 12
    }

    public enum ProfileState
    {
        Disconnected = 0,
        Connecting = 1,
        Connected = 2,
        Disconnecting = 3
    }

    public enum GattStatus
    {
        Success = 0,
        InsufficientAuthentication = 5,
        ConnectionTimeout = 8,
        Error = 133,
        Failure = 257
    }

    public enum GattWriteType
    {
        NoResponse = 1,
        Default = 2
    }

    public enum BluetoothTransports
    {
        Auto = 0,
        Bredr = 1,
        Le = 2
    }

    [Flags]
    public enum GattProperty
    {
        Read = 2,
        WriteNoResponse = 4,
        Write = 8,
        Notify = 16
    }

    [Flags]
    public enum GattPermission
    {
        Read = 1,
        Write = 16
    }

    public class BluetoothAdapter : Java.Lang.Object
    {
        public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
        public const string ActionDiscoveryStarted = "android.bluetooth.adapter.action.DISCOVERY_STARTED";
        public const string ActionDiscoveryFinished = "android.bluetooth.adapter.action.DISCOVERY_FINISHED";
        public const string ExtraState = "android.bluetooth.adapter.extra.STATE";

        private readonly HashSet<string> _bonded = new HashSet<string>();
        private CancellationTokenSource _discovery;
        private State _state = State.On;

        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public bool IsEnabled => _state == State.On;

        public State State => _state;

        public ICollection<BluetoothDevice> BondedDevices
        {
            get
            {
                lock (_bonded)
                {
                    return _bonded.Select(a => new BluetoothDevice(a)).ToList();
                }
            }
        }

        // Switching the radio off drops every link; both report ACTION_STATE_CHANGED.
        public bool Enable() => SetState(State.On);

        public bool Disable()
        {
            if (IsEnabled)
            {
                CancelDiscovery();
                foreach (var bridge in SimWorld.Current.Bridges.Where(b => b.IsConnected))
                {
                    bridge.DropLink();
                }
            }
            return SetState(State.Off);
        }

        private bool SetState(State state)
        {
            if (_state != state)
            {
                _state = state;
                var intent = new Intent(ActionStateChanged);
                intent.PutExtra(ExtraState, (int)state);
                Android.App.Application.Context.SendBroadcast(intent);
            }
            return true;
        }

        internal bool IsBonded(string address)
        {
            lock (_bonded)
            {
                return _bonded.Contains(address);
            }
        }

        internal bool SetBonded(string address, bool bonded)
        {
            lock (_bonded)
            {
                return bonded ? _bonded.Add(address) : _bonded.Remove(address);
            }
        }

        public Android.Bluetooth.LE.BluetoothLeScanner BluetoothLeScanner { get; } = new Android.Bluetooth.LE.BluetoothLeScanner();

        // No LE peripheral role on the simulated phone (see BluetoothServer.cs).
        public Android.Bluetooth.LE.BluetoothLeAdvertiser BluetoothLeAdvertiser => null;

        public bool IsDiscovering => _discovery != null;

        public BluetoothDevice GetRemoteDevice(string address) => new BluetoothDevice(address);

        // Classic inquiry: ACTION_FOUND for every powered device with a classic radio, then DISCOVERY_FINISHED.
        public bool StartDiscovery()
        {
            if (!IsEnabled)
            {
                return false;
            }
            CancelDiscovery();
            var cts = new CancellationTokenSource();
            _discovery = cts;
            Android.App.Application.Context.SendBroadcast(new Intent(ActionDiscoveryStarted));
            Task.Run(async () =>
            {
                try
                {
                    foreach (var bridge in SimWorld.Current.Bridges.Where(b => b.PoweredOn && b.HasClassic))
                    {
                        await Task.Delay(300, cts.Token);
                        var found = new Intent(BluetoothDevice.ActionFound);
                        found.PutExtra(BluetoothDevice.ExtraDevice, new BluetoothDevice(bridge.Address));
                        found.PutExtra(BluetoothDevice.ExtraRssi, bridge.Rssi);
                        Android.App.Application.Context.SendBroadcast(found);
                    }
                    await Task.Delay(1000, cts.Token);
                }
                catch (TaskCanceledException)
                {
                }
                if (Interlocked.CompareExchange(ref _discovery, null, cts) == cts)
                {
                    Android.App.Application.Context.SendBroadcast(new Intent(ActionDiscoveryFinished));
                }
            });
            return true;
        }

        public bool CancelDiscovery()
        {
            var cts = Interlocked.Exchange(ref _discovery, null);
            cts?.Cancel();
            if (cts != null)
            {
                Android.App.Application.Context.SendBroadcast(new Intent(ActionDiscoveryFinished));
            }
            return true;
        }
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        public const string ActionFound = "android.bluetooth.device.action.FOUND";
        public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
        public const string ActionAclDisconnected = "android.bluetooth.device.action.ACL_DISCONNECTED";
        public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";
        public const string ExtraRssi = "android.bluetooth.device.extra.RSSI";
        public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";

        internal BluetoothDevice(string address)
        {
            Address = address.ToUpperInvariant();
        }

        public string Address { get; }

        // The name is known while the device is in range.
        public string Name => SimWorld.Current.Find(Address)?.Name;

        public Bond BondState => BluetoothAdapter.DefaultAdapter.IsBonded(Address) ? Bond.Bonded : Bond.None;

        // Bonding succeeds with a device in range and reports ACTION_BOND_STATE_CHANGED.
        public bool CreateBond()
        {
            if (!BluetoothAdapter.DefaultAdapter.IsEnabled || SimWorld.Current.Find(Address) == null)
            {
                return false;
            }
            if (BluetoothAdapter.DefaultAdapter.SetBonded(Address, true))
            {
                ReportBondState();
            }
            return true;
        }

        // Android's hidden removeBond() (called through JNIEnv).
        internal bool RemoveBond()
        {
            if (BluetoothAdapter.DefaultAdapter.SetBonded(Address, false))
            {
                ReportBondState();
            }
            return true;
        }

        private void ReportBondState()
        {
            var intent = new Intent(ActionBondStateChanged);
            intent.PutExtra(ExtraDevice, this);
            intent.PutExtra(ExtraBondState, (int)BondState);
            Android.App.Application.Context.SendBroadcast(intent);
        }

        public override bool Equals(object obj) => obj is BluetoothDevice other && other.Address == Address;

        public override int GetHashCode() => Address.GetHashCode();

        public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback, BluetoothTransports transport)
        {
            var gatt = new BluetoothGatt(Address, callback);
            gatt.Connect();
            return gatt;
        }

        public BluetoothSocket CreateRfcommSocketToServiceRecord(Java.Util.UUID uuid) => new BluetoothSocket(Address, uuid);

        public override string ToString() => Address;
    }

    public class BluetoothGattDescriptor : Java.Lang.Object
    {
        public static readonly IList<byte> EnableNotificationValue = new byte[] { 0x01, 0x00 };
        public static readonly IList<byte> DisableNotificationValue = new byte[] { 0x00, 0x00 };

        internal BluetoothGattDescriptor(Java.Util.UUID uuid, BluetoothGattCharacteristic characteristic)
        {
            Uuid = uuid;
            Characteristic = characteristic;
        }

        public Java.Util.UUID Uuid { get; }
        public BluetoothGattCharacteristic Characteristic { get; }
        internal byte[] Value { get; private set; } = Array.Empty<byte>();

        public bool SetValue(byte[] value)
        {
            Value = (byte[])value.Clone();
            return true;
        }
    }

    public class BluetoothGattCharacteristic : Java.Lang.Object
    {
        private readonly List<BluetoothGattDescriptor> _descriptors = new List<BluetoothGattDescriptor>();
        private byte[] _value = Array.Empty<byte>();

        public BluetoothGattCharacteristic(Java.Util.UUID uuid, GattProperty properties, GattPermission permissions)
            : this(uuid.ToString(), properties, permissions)
        {
        }

        internal BluetoothGattCharacteristic(string uuid, GattProperty properties, GattPermission permissions)
        {
            Uuid = Java.Util.UUID.FromString(uuid);
            Properties = properties;
            Permissions = permissions;
            if (properties.HasFlag(GattProperty.Notify))
            {
                _descriptors.Add(new BluetoothGattDescriptor(Java.Util.UUID.FromString(SimBridge.CccdUuid), this));
            }
        }

        public Java.Util.UUID Uuid { get; }
        public GattProperty Properties { get; }
        public GattPermission Permissions { get; }
        public GattWriteType WriteType { get; set; } = GattWriteType.Default;
        internal bool NotificationsEnabled { get; set; }

        public BluetoothGattDescriptor GetDescriptor(Java.Util.UUID uuid) => _descriptors.FirstOrDefault(d => d.Uuid.Equals(uuid));

        public byte[] GetValue() => _value;

        public bool SetValue(byte[] value)
        {
            _value = (byte[])value.Clone();
            return true;
        }
    }

    public class BluetoothGattService : Java.Lang.Object
    {
        public BluetoothGattService(Java.Util.UUID uuid, GattServiceType serviceType)
            : this(uuid.ToString(), new List<BluetoothGattCharacteristic>())
        {
        }

        public bool AddCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            Characteristics.Add(characteristic);
            return true;
        }

        internal BluetoothGattService(string uuid, IList<BluetoothGattCharacteristic> characteristics)
        {
            Uuid = Java.Util.UUID.FromString(uuid);
            Characteristics = characteristics;
        }

        public Java.Util.UUID Uuid { get; }
        public IList<BluetoothGattCharacteristic> Characteristics { get; }
    }

    public abstract class BluetoothGattCallback : Java.Lang.Object
    {
        public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState) { }
        public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status) { }
        public virtual void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }
        public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status) { }
        public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic) { }
        public virtual void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status) { }
        public virtual void OnReliableWriteCompleted(BluetoothGatt gatt, GattStatus status) { }
        public virtual void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, GattStatus status) { }
        public virtual void OnMtuChanged(BluetoothGatt gatt, int mtu, GattStatus status) { }
    }

    // A GATT client link to one simulated device. Callbacks run one at a time on the link's own thread, as Android
    // runs them on its binder thread.
    public class BluetoothGatt : Java.Lang.Object, ISimLink
    {
        private const int DefaultMtu = 23;
        private const int ConnectSetupMs = 50;
        private const int ConnectFailMs = 2000;

        private readonly string _address;
        private readonly BluetoothGattCallback _callback;
        private readonly BlockingCollection<Action> _events = new BlockingCollection<Action>();
        private readonly List<BluetoothGattService> _services = new List<BluetoothGattService>();
        private SimBridge _device;
        private int _mtu = DefaultMtu;
        private bool _closed;

        internal BluetoothGatt(string address, BluetoothGattCallback callback)
        {
            _address = address;
            _callback = callback;
            new Thread(() =>
            {
                foreach (var action in _events.GetConsumingEnumerable())
                {
                    action();
                }
            }) { IsBackground = true, Name = "gatt " + address }.Start();
        }

        public IList<BluetoothGattService> Services => _services.ToList();

        private void Post(Action action)
        {
            try
            {
                _events.Add(action);
            }
            catch (InvalidOperationException)
            {
                // closed: Android drops callbacks of a closed client
            }
        }

        // Connects if the device is in range; otherwise reports failure (status 133) as Android does.
        public bool Connect()
        {
            if (_closed)
            {
                return false;
            }
            Post(() =>
            {
                Thread.Sleep(ConnectSetupMs);
                var device = BluetoothAdapter.DefaultAdapter.IsEnabled ? SimWorld.Current.Find(_address) : null;
                if (device == null || !device.Connect(this))
                {
                    Thread.Sleep(ConnectFailMs);
                    _callback.OnConnectionStateChange(this, GattStatus.Error, ProfileState.Disconnected);
                    return;
                }
                _device = device;
                _mtu = DefaultMtu;
                _callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected);
            });
            return true;
        }

        public void Disconnect()
        {
            Post(() =>
            {
                var device = _device;
                _device = null;
                if (device != null)
                {
                    device.Disconnect(this);
                    _callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected);
                }
            });
        }

        public void Close()
        {
            _closed = true;
            _device?.Disconnect(this);
            _device = null;
            _events.CompleteAdding();
        }

        // Android's hidden refresh(): forgets the cached services (called through JNIEnv).
        internal bool Refresh()
        {
            _services.Clear();
            return true;
        }

        public bool RequestMtu(int mtu)
        {
            var device = _device;
            if (device == null)
            {
                return false;
            }
            Post(() =>
            {
                _mtu = Math.Min(mtu, device.MaxMtu);
                _callback.OnMtuChanged(this, _mtu, GattStatus.Success);
            });
            return true;
        }

        public bool DiscoverServices()
        {
            var device = _device;
            if (device == null)
            {
                return false;
            }
            Post(() =>
            {
                var characteristics = new List<BluetoothGattCharacteristic>
                {
                    new BluetoothGattCharacteristic(device.WriteUuid, GattProperty.Write | GattProperty.WriteNoResponse, GattPermission.Write),
                    new BluetoothGattCharacteristic(device.NotifyUuid, GattProperty.Notify | GattProperty.Read, GattPermission.Read)
                };
                if (device.StatusUuid != null)
                {
                    characteristics.Add(new BluetoothGattCharacteristic(device.StatusUuid, GattProperty.Read, GattPermission.Read));
                }
                _services.Clear();
                _services.Add(new BluetoothGattService(device.ServiceUuid, characteristics));
                _callback.OnServicesDiscovered(this, GattStatus.Success);
            });
            return true;
        }

        public bool ReadCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            var device = _device;
            if (device == null || !characteristic.Properties.HasFlag(GattProperty.Read))
            {
                return false;
            }
            Post(() =>
            {
                var uuid = characteristic.Uuid.ToString();
                characteristic.SetValue(uuid == device.StatusUuid ? device.ReadStatus() : device.ReadPairing());
                _callback.OnCharacteristicRead(this, characteristic, GattStatus.Success);
            });
            return true;
        }

        // One write carries at most MTU-3 bytes; a longer value is refused.
        public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
        {
            var device = _device;
            var data = characteristic.GetValue();
            if (device == null || !characteristic.Uuid.ToString().Equals(device.WriteUuid) || data.Length > _mtu - 3)
            {
                return false;
            }
            Post(() =>
            {
                device.Receive(data);
                _callback.OnCharacteristicWrite(this, characteristic, GattStatus.Success);
            });
            return true;
        }

        public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
        {
            return _device != null && characteristic.Properties.HasFlag(GattProperty.Notify);
        }

        // Writing the CCCD (0x2902) switches the device's notifications on or off.
        public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
        {
            if (_device == null)
            {
                return false;
            }
            Post(() =>
            {
                descriptor.Characteristic.NotificationsEnabled = descriptor.Value.Length > 0 && (descriptor.Value[0] & 1) != 0;
                _callback.OnDescriptorWrite(this, descriptor, GattStatus.Success);
            });
            return true;
        }

        public bool ReadRemoteRssi()
        {
            var device = _device;
            if (device == null)
            {
                return false;
            }
            Post(() => _callback.OnReadRemoteRssi(this, device.Rssi, GattStatus.Success));
            return true;
        }

        // From the device: split into notifications of MTU-3 bytes on the notify characteristic, if enabled.
        void ISimLink.Notify(byte[] data)
        {
            Post(() =>
            {
                var device = _device;
                var characteristic = _services.SelectMany(s => s.Characteristics)
                    .FirstOrDefault(c => device != null && c.Uuid.ToString().Equals(device.NotifyUuid));
                if (characteristic == null || !characteristic.NotificationsEnabled)
                {
                    return;
                }
                var size = _mtu - 3;
                for (var offset = 0; offset < data.Length; offset += size)
                {
                    characteristic.SetValue(data.Skip(offset).Take(size).ToArray());
                    _callback.OnCharacteristicChanged(this, characteristic);
                }
            });
        }

        void ISimLink.Dropped()
        {
            Post(() =>
            {
                if (_device != null)
                {
                    _device = null;
                    _callback.OnConnectionStateChange(this, GattStatus.ConnectionTimeout, ProfileState.Disconnected);
                }
            });
        }
    }

    // Classic RFCOMM (SPP) stream to a simulated device that has a classic radio (the box).
    public class BluetoothSocket : Java.Lang.Object, ISimLink
    {
        private readonly string _address;
        private readonly Java.Util.UUID _uuid;
        private readonly BlockingCollection<byte[]> _incoming = new BlockingCollection<byte[]>();
        private SimBridge _device;

        internal BluetoothSocket(string address, Java.Util.UUID uuid)
        {
            _address = address;
            _uuid = uuid;
            InputStream = new SocketInput(this);
            OutputStream = new SocketOutput(this);
        }

        public bool IsConnected => _device != null;
        public Stream InputStream { get; }
        public Stream OutputStream { get; }

        public void Connect()
        {
            var device = BluetoothAdapter.DefaultAdapter.IsEnabled ? SimWorld.Current.Find(_address) : null;
            if (device == null || !device.HasClassic || !_uuid.Equals(Java.Util.UUID.FromString(SimBridge.SppUuid)) || !device.Connect(this))
            {
                Thread.Sleep(1000);
                throw new IOException("read failed, socket might closed or timeout, read ret: -1");
            }
            _device = device;
            new BluetoothDevice(_address).CreateBond(); // a secure socket (ToServiceRecord) bonds the device it connects, as Android pairs it
        }

        public void Close()
        {
            _device?.Disconnect(this);
            _device = null;
            _incoming.CompleteAdding();
        }

        void ISimLink.Notify(byte[] data)
        {
            if (!_incoming.IsAddingCompleted)
            {
                _incoming.Add(data);
            }
        }

        void ISimLink.Dropped()
        {
            _device = null;
            _incoming.CompleteAdding();
        }

        private sealed class SocketInput : Stream
        {
            private readonly BluetoothSocket _socket;
            private byte[] _pending = Array.Empty<byte>();
            private int _offset;

            public SocketInput(BluetoothSocket socket)
            {
                _socket = socket;
            }

            // Blocks until the device sends; 0 once the link is gone.
            public override int Read(byte[] buffer, int offset, int count)
            {
                if (_offset == _pending.Length)
                {
                    if (!_socket._incoming.TryTake(out _pending, Timeout.Infinite))
                    {
                        return 0;
                    }
                    _offset = 0;
                }
                var n = Math.Min(count, _pending.Length - _offset);
                Array.Copy(_pending, _offset, buffer, offset, n);
                _offset += n;
                return n;
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }

        private sealed class SocketOutput : Stream
        {
            private readonly BluetoothSocket _socket;

            public SocketOutput(BluetoothSocket socket)
            {
                _socket = socket;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                var device = _socket._device ?? throw new IOException("Broken pipe");
                device.Receive(buffer.Skip(offset).Take(count).ToArray());
            }

            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
