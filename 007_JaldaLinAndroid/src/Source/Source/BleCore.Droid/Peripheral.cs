/*
 * Wraps one Android BLE GATT device: it connects with an optional timeout, discovers services, and
 * runs characteristic reads, writes and notification changes one at a time through a queue. Public
 * methods enqueue a task and call TaskHandling, which starts the head task and leaves it in
 * _taskPending. The nested Callback forwards Android GATT callbacks to the private handlers. Each
 * handler matches a completion to the pending task, raises the matching event, clears the slot and
 * calls TaskHandling again to start the next task. State is driven by connection callbacks and a
 * one-shot timer; a disconnect or a timeout runs GattDisconnectedHandler, which drops queued work
 * and services and closes the BluetoothGatt so the next Connect builds a new one.
 */
namespace JaldaLin.BleCore.Droid
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Timers;
    using Android.Bluetooth;
    using Android.Content;
    using Android.Runtime;
    using Debug = System.Diagnostics.Debug;
    using AndroidApp = Android.App.Application;
    using Timer = System.Timers.Timer;

    // ReSharper disable once RedundantExtendsListEntry
    internal class Peripheral : global::JaldaLin.BleCore.IPeripheral, IDisposable
    {
        /// <summary>
        /// Log tags: BTTAG is used on the write and notification paths, TAG everywhere else.
        /// </summary>
        private const string BTTAG = "BtEcho/Peripheral";
        private const string TAG = "BleCore/Peripheral";

        private readonly Central _central;
        /// <summary>
        /// Holds the constructor's uuid argument, which Connect passes to
        /// BluetoothAdapter.GetRemoteDevice, so it must be a device address string that that call
        /// accepts.
        /// </summary>
        private readonly string _address;
        private string _name;
        private readonly bool _isConnectable;
        public List<string> CharacteristicIDs { get; set; }

        /// <summary>
        /// Filled from gatt.Services in OnServicesDiscovered, and disposed and emptied by
        /// ClearServices; FindService and FindCharacteristic search only this list, so lookups
        /// return null until discovery succeeds.
        /// </summary>
        private readonly List<Service> _services;
        public List<string> ServiceIDs { get; set; }
        /// <summary>
        /// Null until the first Connect and set back to null by Close; Connect calls ConnectGatt
        /// when it is null and reuses it otherwise.
        /// </summary>
        private BluetoothGatt _bluetoothGatt;

        /// <summary>
        /// Guards _taskQueue and the check-and-take of _taskPending in TaskHandling and
        /// ResetPeripheralToDisconnected.
        /// </summary>
        private readonly object _taskQueueLocker = new object();
        /// <summary>
        /// The operation handed to the GATT stack and not yet completed; while it is non-null,
        /// TaskHandling starts nothing new. The matching completion handler, a start failure or a
        /// reset sets it back to null.
        /// </summary>
        private CharacterisitcTask _taskPending;
        private readonly Queue<CharacterisitcTask> _taskQueue;
        /// <summary>
        /// UUID string of the descriptor written to turn notifications on or off; it is parsed on
        /// every notification task.
        /// </summary>
        private readonly string _descriptorUuid;
        private readonly Callback _callback;
        /// <summary>
        /// Connect timeout; Connect starts it and OnConnected, Disconnect and the reset path stop
        /// it.
        /// </summary>
        private readonly Timer _connectTimer;

        #region Public Member
        public Peripheral(Central central, string uuid, string name, string descriptorUuid,
            bool isConnectable = true)
        {
            Logger.Info(TAG, $"uuid:{uuid}, name:{name}, descriptorUuid:{descriptorUuid}, isConnectable:{isConnectable}");

            _central = central;
            _name = name;
            _address = uuid;
            _isConnectable = isConnectable;
            _services = new List<Service>();
            _taskQueue = new Queue<CharacterisitcTask>();
            _descriptorUuid = descriptorUuid;
            _callback = new Callback(this);

            // AutoReset false makes the timer fire at most once per Start, so one Connect yields
            // at most one timeout.
            _connectTimer = new Timer { AutoReset = false };
            _connectTimer.Elapsed += ConnectTimerElapsedHandler;
        }

        public event EventHandler<EventArgs> Connected;
        public event EventHandler<EventArgs> Disconnected;
        public event EventHandler<DataReadEventArgs> DataRead;
        public event EventHandler<DataWrittenEventArgs> DataWritten;
        public event EventHandler<NotificationChangedEventArgs> NotificationChanged;
        public event EventHandler<NotificationReceivedEventArgs> NotificationReceived;
        public event EventHandler<RssiReadEventArgs> RssiRead;
        public event EventHandler<ServicesDiscoveredEventArgs> ServicesDiscovered;
        public event EventHandler<MtuChangedEventArgs> MtuChanged;

        public string Name
        {
            // Returns the literal "(null)" instead of null when no name was given.
            get { return _name ?? "(null)"; }
            set { _name = value; }
        }

        public string Address
        {
            get { return _address ?? "(null)"; }
        }

        public bool IsConnectable
        {
            get { return _isConnectable; }
        }

        public bool IsConnected
        {
            // Only the Connected state counts, so while Connecting, ReadData, WriteData,
            // ChangeNotification, ReadRssi and DiscoverServices all return DEVICE_NOT_CONNECTED.
            get { return State == ConnectionStates.Connected; }
        }

        /// <summary>
        /// Written by Connect, Disconnect (when there is no GATT object), OnConnectionStateChange
        /// and GattDisconnectedHandler.
        /// </summary>
        public ConnectionStates State { get; private set; }

        public string CustomName { get; set; }

        public IService FindService(string uuid)
        {
            // Matches with BleUuid.Equals rather than string equality; when several services
            // match, the first one in discovery order is returned.
            var services = _services.Where(x => BleUuid.Equals(x.Uuid, uuid));
            if (services.Count() == 0)
            {
                Logger.Error(TAG, "service not found. uuid:" + uuid);
                return null;
            }

            return services.First();
        }

        public ICharacteristic FindCharacteristic(string uuid)
        {
            // Iterates a ToList copy, so a callback that changes _services during the search
            // cannot break the enumeration. The first service holding the UUID wins.
            foreach (var service in _services.ToList())
            {
                var characteristic = service.GetCharacteristic(uuid);
                if (characteristic != null)
                    return characteristic;
            }

            Logger.Error(TAG, "characteristic not found uuid:" + uuid);

            return null;
        }

        /// <summary>
        /// The timeout is in milliseconds (Timer.Interval) and 0 means no timer. For example,
        /// Connect(5000) with no Connected callback within 5 s makes the timer tear the connection
        /// down. SUCCESS only means the attempt was started; the outcome arrives as a Connected or
        /// Disconnected event.
        /// </summary>
        public BleResult Connect(ushort timeout)
        {
            Logger.Info(TAG, $"timeout:{timeout}");
            var bluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            var device = bluetoothAdapter.GetRemoteDevice(Address);
            var context = AndroidApp.Context;

            if (context == null)
            {
                Logger.Error(TAG, "context is null");
                return BleResult.NOT_SUPPORTED;
            }

            // Already connected: nothing is restarted and no event is raised.
            if (IsConnected)
                return BleResult.SUCCESS;

            // Set before the timer starts, because ConnectTimerElapsedHandler acts only while the
            // state is still Connecting.
            State = ConnectionStates.Connecting;
            if (timeout != 0)
            {
                Logger.Info(TAG, $"starting connect timer...");
                _connectTimer.Interval = timeout;
                _connectTimer.Start();
            }

            // First connection, or first after Close: ConnectGatt with autoConnect false over the
            // LE transport, with this peripheral's Callback receiving all GATT events.
            if (_bluetoothGatt == null)
                _bluetoothGatt = device.ConnectGatt(context, false, _callback, BluetoothTransports.Le);
            else
            {
                // A kept GATT object is reconnected in place; if Android refuses, the timer is
                // stopped and the services and queue are dropped before returning.
                if (!_bluetoothGatt.Connect())
                {
                    ResetPeripheralToDisconnected();
                    return BleResult.NOT_SUPPORTED;
                }
            }

            return BleResult.SUCCESS;
        }

        /// <summary>
        /// Asks the stack to disconnect; the state change, Disconnected event and Close happen
        /// later in OnConnectionStateChange. Only the no-GATT case updates State right away.
        /// </summary>
        public BleResult Disconnect()
        {
            Logger.Info(TAG);

            _connectTimer.Stop();

            if (_bluetoothGatt == null)
            {
                Logger.Warn(TAG, "_bluetoothGatt is null");
                State = ConnectionStates.Disconnected;
                return BleResult.DEVICE_NOT_CONNECTED;
            }

            _bluetoothGatt.Disconnect();

            return BleResult.SUCCESS;
        }

        /// <summary>
        /// The value arrives later through OnReadRemoteRssi as a RssiRead event.
        /// </summary>
        public BleResult ReadRssi()
        {
            if (!IsConnected) return BleResult.DEVICE_NOT_CONNECTED;

            _bluetoothGatt.ReadRemoteRssi();

            return BleResult.SUCCESS;
        }

        /// <summary>
        /// SUCCESS means the read was queued. The value, or a failure when the read cannot be
        /// started, comes back through DataRead.
        /// </summary>
        public BleResult ReadData(ICharacteristic characteristic)
        {
            Logger.Info(TAG);

            if (!IsConnected)
            {
                Logger.Warn(TAG, "!IsConnected");
                return BleResult.DEVICE_NOT_CONNECTED;
            }

            // The task is enqueued under the lock but TaskHandling runs outside it, since
            // TaskHandling takes the same lock itself.
            lock (_taskQueueLocker)
            {
                _taskQueue.Enqueue(new CharacteristicReadDataTask(characteristic));
            }
            TaskHandling();

            return BleResult.SUCCESS;
        }

        /// <summary>
        /// Queues a write of data. Results, including a failure to start the write, come back
        /// through DataWritten with the characteristic's value at completion.
        /// </summary>
        public BleResult WriteData(ICharacteristic characteristic, byte[] data)
        {
            Logger.Info(BTTAG, $"data:{data.ToLoggerString()}");

            if(! IsConnected)
            {
                Logger.Error(BTTAG, "not connected");
                return BleResult.DEVICE_NOT_CONNECTED;
            }
            lock (_taskQueueLocker)
            {
                _taskQueue.Enqueue(new CharacteristicWriteDataTask(characteristic, data));
            }
            TaskHandling();

            return BleResult.SUCCESS;
        }

        /// <summary>
        /// Queues a notification on/off change; the outcome comes back through NotificationChanged
        /// once the descriptor write completes or fails to start.
        /// </summary>
        public BleResult ChangeNotification(ICharacteristic characteristic, bool enable)
        {
            if (!IsConnected) return BleResult.DEVICE_NOT_CONNECTED;

            lock (_taskQueueLocker)
            {
                _taskQueue.Enqueue(new CharacteristicChangeNotificationTask(characteristic, enable));
            }
            TaskHandling();

            return BleResult.SUCCESS;
        }

        /// <summary>
        /// Drops the current services, clears Android's cached GATT table through the hidden
        /// refresh method, then starts discovery. New services appear only when
        /// OnServicesDiscovered reports success.
        /// </summary>
        public BleResult DiscoverServices(string[] uuids = null)
        {
            Logger.Info(TAG);
            if (!IsConnected) return BleResult.DEVICE_NOT_CONNECTED;

            // クリア
            ClearServices();

            // サービスディスカバー前にキャッシュをクリアしておく
            try
            {
                // BluetoothGatt クラスの private / hidden メソッドの refresh() を呼び出してキャッシュをクリア
                // JNIEnv が無いと呼び出せない
                JNIEnv.CallBooleanMethod(
                    _bluetoothGatt.Handle,
                    JNIEnv.GetMethodID(
                        _bluetoothGatt.Class.Handle,
                        "refresh",
                        "()Z"));
            }
            catch (Exception e)
            {
                // If the JNI call throws, discovery is not started and the services stay cleared.
                Logger.Error(TAG, e);
                return BleResult.OPERATION_FAILED;
            }

            // Gatt Services のディスカバーを開始
            var r = _bluetoothGatt.DiscoverServices();
            // The boolean only says whether Android accepted the request; the discovery result
            // comes through ServicesDiscovered.
            return r ? BleResult.SUCCESS : BleResult.OPERATION_FAILED;
        }

        /// <summary>
        /// The negotiated MTU arrives later through the MtuChanged event; the return value only
        /// reports whether the request was sent.
        /// </summary>
        public BleResult RequestMtu(int mtu)
        {
            var r = _bluetoothGatt.RequestMtu(mtu);
            return r ? BleResult.SUCCESS : BleResult.OPERATION_FAILED;
        }
        // Overridden functions where Event occur

        protected virtual void OnConnected(EventArgs e)
        {
            Logger.Info(TAG);

            // Stopping the timer here keeps a connection that succeeds before the timeout from
            // being torn down by it.
            _connectTimer.Stop();

            Connected?.Invoke(this, e);
        }

        protected virtual void OnDisconnected(EventArgs e)
        {
            Logger.Info(TAG);
            Disconnected?.Invoke(this, e);
        }

        protected virtual void OnDataRead(DataReadEventArgs e)
        {
            DataRead?.Invoke(this, e);
        }

        protected virtual void OnDataWritten(DataWrittenEventArgs e)
        {
            DataWritten?.Invoke(this, e);
        }

        protected virtual void OnNotificationChanged(NotificationChangedEventArgs e)
        {
            NotificationChanged?.Invoke(this, e);
        }

        protected virtual void OnNotificationReceived(NotificationReceivedEventArgs e)
        {
            // The only event raised through the main thread; all other events run on whatever
            // thread delivered the callback.
            Logger.Info(BTTAG);
            NotificationReceived?.Invoke(this, e);
        }

        protected virtual void OnRssiRead(RssiReadEventArgs e)
        {
            RssiRead?.Invoke(this, e);
        }

        protected virtual void OnServicesDiscovered(ServicesDiscoveredEventArgs e)
        {
            ServicesDiscovered?.Invoke(this, e);
        }

        protected virtual void OnMtuChanged(MtuChangedEventArgs e)
        {
            Logger.Info(TAG, $"e.Mtu:{e.Mtu}, e.Status:{e.Status}");
            MtuChanged?.Invoke(this, e);
        }
        #endregion Public Member

        #region Event Handlers

        /// <summary>
        /// Maps the Android characteristic to the wrapper by UUID string. Because
        /// FindCharacteristic returns the first match, duplicate UUIDs across services resolve to
        /// the first service. Notifications bypass the task queue entirely.
        /// </summary>
        private void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
        {
            Logger.Debug(TAG, $"characteristic.Uuid:{characteristic.Uuid}");
            Logger.Info(BTTAG, $"characteristic.Uuid:{characteristic.Uuid}");

            var notify_characteristic = FindCharacteristic(characteristic.Uuid.ToString());
            if(notify_characteristic == null)
            {
                Logger.Error(BTTAG, "characteristic1 == null");
                return;
            }
            // Clones the wrapper's Value so the event keeps its own array, which later updates
            // cannot change before the main thread runs the handler.
            var data = (byte[])notify_characteristic.Value.Clone();

            var args = new NotificationReceivedEventArgs(
                notify_characteristic,
                PeripheralOperationStates.Success,
                data);

            Logger.Info(BTTAG, $"data:{data.ToLoggerString()}");

            // Posted, not run inline, so NotificationReceived handlers run later on the
            // Xamarin.Forms main thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(()=>OnNotificationReceived(args));
        }

        private void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            Logger.Debug(TAG, $"Characteristic {characteristic.Uuid} read");

            // Any status other than Success becomes OperationFailed.
            var status1 = status == GattStatus.Success ? PeripheralOperationStates.Success : PeripheralOperationStates.OperationFailed;

            var characteristic1 = FindCharacteristic(characteristic.Uuid.ToString());

            // Completions that do not belong to a pending read are ignored and do not advance the
            // queue; the type check is exact, so subclasses do not match.
            if (_taskPending == null || _taskPending.GetType() != typeof(CharacteristicReadDataTask))
            {
                return;
            }

            // Reference comparison: the pending task must hold the same wrapper instance that
            // FindCharacteristic returns for this UUID.
            if (_taskPending.Characteristic != characteristic1)
            {
                return;
            }

            OnDataRead(new DataReadEventArgs(characteristic1, status1, (byte[])characteristic1.Value.Clone()));

            // Clearing the slot before TaskHandling lets the next queued operation start from this
            // callback thread.
            _taskPending = null;
            TaskHandling();
        }

        /// <summary>
        /// Same matching rules as the read handler, but for the pending write task; the event
        /// carries a copy of the characteristic's value, not the bytes that were queued.
        /// </summary>
        private void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
        {
            var characteristic1 = FindCharacteristic(characteristic.Uuid.ToString());
            var status1 = status == GattStatus.Success ? PeripheralOperationStates.Success : PeripheralOperationStates.OperationFailed;

            if (_taskPending == null || _taskPending.GetType() != typeof(CharacteristicWriteDataTask))
            {
                return;
            }
            if (_taskPending.Characteristic != characteristic1)
            {
                return;
            }

            OnDataWritten(new DataWrittenEventArgs(characteristic1, status1, (byte[])characteristic1.Value.Clone()));

            _taskPending = null;
            TaskHandling();
        }

        /// <summary>
        /// A descriptor write completes a notification change task; the owner is found through the
        /// descriptor's parent characteristic UUID.
        /// </summary>
        private void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
        {
            var characteristic1 = FindCharacteristic(descriptor.Characteristic.Uuid.ToString());
            var status1 = status == GattStatus.Success ? PeripheralOperationStates.Success : PeripheralOperationStates.OperationFailed;
            if (_taskPending == null || _taskPending.GetType() != typeof(CharacteristicChangeNotificationTask))
            {
                return;
            }

            if (_taskPending.Characteristic != characteristic1)
            {
                return;
            }

            OnNotificationChanged(new NotificationChangedEventArgs(characteristic1, status1));

            _taskPending = null;
            TaskHandling();
        }

        /// <summary>
        /// Setting the field to null makes the next Connect call ConnectGatt again instead of
        /// reusing a closed object.
        /// </summary>
        private void Close()
        {
            Logger.Info(TAG);

            ClearServices();

            _bluetoothGatt?.Close();
            _bluetoothGatt = null;
        }

        private void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
        {
            // Callbacks that arrive after Close are ignored.
            if (_bluetoothGatt == null) return;

            Logger.Info(TAG, $"newState:{newState}, status:{status}");

            // The status argument is only logged; newState alone decides the transition.
            // Disconnecting is reported as Disconnected right away, with no event.
            switch (newState)
            {
                case ProfileState.Connecting:
                    State = ConnectionStates.Connecting;
                    break;
                case ProfileState.Connected:
                    State = ConnectionStates.Connected;
                    OnConnected(new ConnectionChangedEventArgs(this, PeripheralOperationStates.Success, State));
                    break;
                case ProfileState.Disconnecting:
                    State = ConnectionStates.Disconnected;
                    break;
                case ProfileState.Disconnected:
                    GattDisconnectedHandler();
                    break;
            }
        }

        /// <summary>
        /// Runs on a timer thread. For example, with Connect(3000) and the state still Connecting
        /// after 3 s, it raises Disconnected, drops the queue and closes the GATT object; in any
        /// other state it only logs.
        /// </summary>
        private void ConnectTimerElapsedHandler(object sender, ElapsedEventArgs e)
        {
            Logger.Warn(TAG, $"==== TIMEOUT (State:{State}) ====");

            if (State != ConnectionStates.Connecting) return;

            GattDisconnectedHandler();
        }

        /// <summary>
        /// State is set before the event, so Disconnected handlers already see IsConnected as
        /// false. Queued and pending tasks are then dropped without their own completion events,
        /// and the GATT object is closed.
        /// </summary>
        private void GattDisconnectedHandler()
        {
            Logger.Info(TAG);

            State = ConnectionStates.Disconnected;

            OnDisconnected(new EventArgs());

            ResetPeripheralToDisconnected();

            Close();
        }

        private void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, GattStatus status)
        {
            var status1 = PeripheralOperationStates.Success;
            Logger.Warn(TAG, $"status not null");

            // Forwards the rssi value as a RssiRead event.
            OnRssiRead(new RssiReadEventArgs(this, rssi, status1));
        }

        /// <summary>
        /// Only logs; reliable writes are not used elsewhere in this class.
        /// </summary>
        private void OnReliableWriteCompleted(BluetoothGatt gatt, GattStatus status)
        {
            Logger.Info(TAG, $"status:{status}");
        }

        /// <summary>
        /// On failure, ServicesDiscovered reports OperationFailed and _services stays as
        /// DiscoverServices left it, which is empty.
        /// </summary>
        private void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
        {
            Logger.Info(TAG, $"status:{status}");
            if (status != GattStatus.Success)
            {
                System.Diagnostics.Debugger.Break();
                OnServicesDiscovered(new ServicesDiscoveredEventArgs(PeripheralOperationStates.OperationFailed));
                return;
            }

            // Each Android service is wrapped in a Service bound to this peripheral; this depends
            // on DiscoverServices having cleared the list, or repeated callbacks would add
            // duplicates.
            foreach (var s in gatt.Services)
            {
                _services.Add(new Service(this, s));
            }

            OnServicesDiscovered(new ServicesDiscoveredEventArgs(PeripheralOperationStates.Success));
        }

        private void OnMtuChanged(BluetoothGatt gatt, int mtu, GattStatus status)
        {
            // Passes the MTU through even when status reports failure, together with
            // OperationFailed.
            OnMtuChanged(new MtuChangedEventArgs(mtu, status == GattStatus.Success ? PeripheralOperationStates.Success : PeripheralOperationStates.OperationFailed));
        }

        #endregion // Event Handlers

        // Private Functions

        private void TaskHandling()
        {
            // Starts queued operations until one is accepted by Android or the queue is empty. An
            // accepted operation stays pending until its callback, so only one runs at a time. A
            // refused one raises its failure event right away and the loop moves on; for example,
            // with [read A, write B] queued while disconnected, DataRead fails for A, then
            // DataWritten fails for B, then it returns.
            Logger.Info(BTTAG);

            while (_taskPending == null)
            {
                lock (_taskQueueLocker)
                {
                    // Checked again under the lock because another thread may have taken a task
                    // between the loop test and acquiring the lock.
                    if (_taskPending != null)
                        break;
                    if (_taskQueue.Count > 0)
                        _taskPending = _taskQueue.Dequeue();
                }

                if (_taskPending == null)
                    break;

                if (_taskPending.GetType() == typeof(CharacteristicReadDataTask))
                {
                    if (IsConnected)
                    {
                        // Casts to the Droid Characteristic to reach the Android
                        // GattCharacteristic; a wrapper of any other ICharacteristic type throws
                        // InvalidCastException.
                        if (_bluetoothGatt.ReadCharacteristic(((global::JaldaLin.BleCore.Droid.Characteristic)_taskPending.Characteristic).GattCharacteristic))
                        {
                            break;
                        }
                    }

                    // Reports the failure with null data and clears the slot, so the loop moves on
                    // to the next task.
                    OnDataRead(new DataReadEventArgs(_taskPending.Characteristic, PeripheralOperationStates.OperationFailed, null));
                    _taskPending = null;
                }
                else if (_taskPending.GetType() == typeof(CharacteristicWriteDataTask))
                {
                    if (IsConnected)
                    {
                        var characteristic = ((global::JaldaLin.BleCore.Droid.Characteristic)_taskPending.Characteristic)
                            .GattCharacteristic;

                        var data = ((CharacteristicWriteDataTask) _taskPending).Data;
                        // Android writes whatever value is set on the characteristic object, so
                        // the queued bytes are stored on it just before WriteCharacteristic.
                        characteristic.SetValue(data);
                        var r = _bluetoothGatt.WriteCharacteristic(characteristic);
                        Logger.Info(BTTAG, $"WriteCharacteristic.result:{r} for data:{data.ToLoggerString()}");       
                        if (r)
                        {
                            break;
                        }
                    }

                    OnDataWritten(new DataWrittenEventArgs(_taskPending.Characteristic, PeripheralOperationStates.OperationFailed, null));
                    _taskPending = null;
                }
                else if (_taskPending.GetType() == typeof(CharacteristicChangeNotificationTask))
                {
                    if (IsConnected)
                    {
                        // SetCharacteristicNotification only changes local delivery; the device is
                        // told by the descriptor write that follows.
                        var result = _bluetoothGatt.SetCharacteristicNotification(
                                           ((global::JaldaLin.BleCore.Droid.Characteristic)_taskPending.Characteristic).GattCharacteristic,
                                                 ((CharacteristicChangeNotificationTask)_taskPending).Enable);

                        if (result)
                        {
                            // Blocks the calling thread for 100 ms; when reached from a GATT
                            // callback, that callback thread waits too.
                            Thread.Sleep(100);
                            var characteristic = ((global::JaldaLin.BleCore.Droid.Characteristic)_taskPending.Characteristic).GattCharacteristic;

                            var descriptor = characteristic.GetDescriptor(Java.Util.UUID.FromString(_descriptorUuid));

                            if(((CharacteristicChangeNotificationTask)_taskPending).Enable)
                                descriptor.SetValue(BluetoothGattDescriptor.EnableNotificationValue.ToArray<byte>());
                            else
                                descriptor.SetValue(BluetoothGattDescriptor.DisableNotificationValue.ToArray<byte>());

                            // On acceptance the task stays pending until OnDescriptorWrite
                            // completes it.
                            if (_bluetoothGatt.WriteDescriptor(descriptor))
                            {
                                break;
                            }
                        }
                    }

                    OnNotificationChanged(new NotificationChangedEventArgs(_taskPending.Characteristic, PeripheralOperationStates.OperationFailed));
                    _taskPending = null;
                }
            }
        }

        private void ClearServices()
        {
            Logger.Info(TAG);

            // Each Service is disposed before the list is emptied.
            foreach (var s in _services) s.Dispose();

            _services.Clear();
        }

        /// <summary>
        /// Closes the GATT object and services through Close; State and the events are left as they
        /// are, so no Disconnected event is raised.
        /// </summary>
        public void Dispose()
        {
            Logger.Info(TAG);
            
            GC.SuppressFinalize(this);

            Close();
        }

        /// <summary>
        /// Stops the timer, disposes the services, and drops the queued and pending tasks under the
        /// lock; State and the GATT object are not changed here.
        /// </summary>
        private void ResetPeripheralToDisconnected()
        {
            Logger.Info(TAG);

            _connectTimer.Stop();

            ClearServices();

            lock (_taskQueueLocker)
            {
                _taskQueue.Clear();
                _taskPending = null;
            }
        }

        /**
         * Android 専用のコールバック定義
         */
        class Callback : BluetoothGattCallback
        {
            /// <summary>
            /// Each override calls the base implementation and then the matching private handler on
            /// the owning peripheral, so all GATT results flow into the Peripheral methods above.
            /// </summary>
            private readonly Peripheral _peripheral;

            public Callback(Peripheral peripheral)
            {
                _peripheral = peripheral;
            }

            public override void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
            {
                base.OnCharacteristicChanged(gatt, characteristic);
                _peripheral?.OnCharacteristicChanged(gatt, characteristic);
            }

            public override void OnCharacteristicRead(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
            {
                base.OnCharacteristicRead(gatt, characteristic, status);
                _peripheral?.OnCharacteristicRead(gatt, characteristic, status);
            }

            public override void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
            {
                base.OnCharacteristicWrite(gatt, characteristic, status);
                _peripheral?.OnCharacteristicWrite(gatt, characteristic, status);
            }

            public override void OnDescriptorWrite(BluetoothGatt gatt, BluetoothGattDescriptor descriptor, GattStatus status)
            {
                base.OnDescriptorWrite(gatt, descriptor, status);
                _peripheral?.OnDescriptorWrite(gatt, descriptor, status);
            }

            public override void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
            {
                base.OnConnectionStateChange(gatt, status, newState);
                _peripheral?.OnConnectionStateChange(gatt, status, newState);
            }

            public override void OnReadRemoteRssi(BluetoothGatt gatt, int rssi, GattStatus status)
            {
                base.OnReadRemoteRssi(gatt, rssi, status);
                _peripheral?.OnReadRemoteRssi(gatt, rssi, status);
            }

            public override void OnReliableWriteCompleted(BluetoothGatt gatt, GattStatus status)
            {
                base.OnReliableWriteCompleted(gatt, status);
                _peripheral?.OnReliableWriteCompleted(gatt, status);
            }

            public override void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
            {
                base.OnServicesDiscovered(gatt, status);
                _peripheral?.OnServicesDiscovered(gatt, status);
            }

            public override void OnMtuChanged(BluetoothGatt gatt, int mtu, GattStatus status)
            {
                base.OnMtuChanged(gatt, mtu, status);
                _peripheral?.OnMtuChanged(gatt, mtu, status);
            }
        }

        public bool CanWrite()
        {
            // Always true, whatever the connection state; WriteData is the method that checks
            // IsConnected.
            return true;
        }
    }
}
