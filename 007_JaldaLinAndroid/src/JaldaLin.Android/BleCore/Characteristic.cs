/*
 * Wraps an Android BluetoothGattCharacteristic behind the ICharacteristic interface. Read, write
 * and notification requests are checked against the characteristic's property flags. If the flag
 * is present, the request goes to the owning Peripheral; otherwise BleResult.NotSupported is
 * returned without contacting it. Results come back through the Peripheral's events, which every
 * instance subscribes to in its constructor. Each handler keeps only events whose characteristic
 * UUID matches its own and re-raises them with this object as the sender. Dispose removes those
 * subscriptions.
 */
using System;
using Android.Bluetooth;
using Android.Bluetooth.LE;

using JaldaLin;

namespace JaldaLin.BleCore.Droid
{
    internal class Characteristic : ICharacteristic, IDisposable
    {
        private const string TAG = "BleCore/Characteristic";

        private readonly Peripheral _peripheral;
        private readonly BluetoothGattCharacteristic _characteristic;

        /// <summary>
        /// Each event starts with an empty delegate, so the handlers can raise it without a null
        /// check when nobody has subscribed.
        /// </summary>
        public event EventHandler<DataReadEventArgs> DataRead = delegate {};
        public event EventHandler<DataWrittenEventArgs> DataWritten = delegate {};
        public event EventHandler<NotificationChangedEventArgs> NotificationChanged = delegate {};
        public event EventHandler<NotificationReceivedEventArgs> NotificationReceived = delegate {};

        /// <summary>
        /// _characteristic must be set before the write type is chosen, because Property reads its
        /// flags. A characteristic that allows both kinds of write gets NoResponse.
        /// </summary>
        internal Characteristic(Peripheral p, BluetoothGattCharacteristic c)
        {
            _peripheral = p;
            _characteristic = c;
           
            //default to write without response
            if ((Property & CharacteristicProperties.WriteWithoutResponse) > 0)
                c.WriteType = GattWriteType.NoResponse;
            else
                c.WriteType = GattWriteType.Default;

            // Register to events
            _peripheral.DataRead += OnDataRead;
            _peripheral.DataWritten +=  OnDataWritten;
            _peripheral.NotificationChanged += OnNotificationChanged;
            _peripheral.NotificationReceived += OnNotificationReceived;
        }

        /// <summary>
        /// Returns the Android value array itself when it holds bytes, and a new empty array when
        /// it is null or has zero length, so callers never get null.
        /// </summary>
        public byte[] Value
        {
            get {
                var data = _characteristic.GetValue();

                if (data == null || data.Length == 0) return new byte[0];

                return data;
            }
        }

        public string Uuid { get { return _characteristic.Uuid.ToString(); } }
        /// <summary>
        /// Permission and property flags are cast directly from the Android integer bits, with no
        /// mapping between the two enums.
        /// </summary>
        public CharacteristicPermissions Permission { get { return (CharacteristicPermissions)_characteristic.Permissions; } }
        public CharacteristicProperties Property { get { return (CharacteristicProperties)_characteristic.Properties; } }

        internal BluetoothGattCharacteristic GattCharacteristic { get{return _characteristic;}}

        public BleResult ReadData()
        {
            if ((Property & CharacteristicProperties.Read) > 0)
            {
                return _peripheral.ReadData(this);
            }

            return BleResult.NotSupported;
        }

        public BleResult WriteData(byte[] data)
        {
            // Either write flag is enough to proceed. The kind of write that happens was already
            // fixed by WriteType in the constructor.
            if ((Property & (CharacteristicProperties.Write | CharacteristicProperties.WriteWithoutResponse)) > 0)
            {
                return _peripheral.WriteData(this, data);
               
            }

            return BleResult.NotSupported;
        }

        public BleResult ChangeNotification(bool enable)
        {
            if ((Property & CharacteristicProperties.Notify) > 0)
            {
                return _peripheral.ChangeNotification(this, enable);
            }
            return BleResult.NotSupported;
        }

        public void OnDataWritten(object sender, DataWrittenEventArgs e)
        {
            // The Peripheral raises one event for all its characteristics, so the UUID filter
            // picks out this one. The comparison ignores case, so an upper-case UUID string still
            // matches the lower-case text of the Java UUID. A failed status is logged and then
            // still forwarded.
            if (e.Characteristic.Uuid.Equals(_characteristic.Uuid.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                if (e.Status != PeripheralOperationStates.Success)
                    Logger.Error(TAG, string.Format("Data write failed for characteristic {0}", _characteristic.Uuid));
                DataWritten(this, e);
            }
        }

        public void OnDataRead(object sender, DataReadEventArgs e)
        {
            if (e.Characteristic.Uuid.Equals(_characteristic.Uuid.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                if (e.Status != PeripheralOperationStates.Success)
                    Logger.Error(TAG, string.Format("Data read failed for characteristic {0}", _characteristic.Uuid));
                DataRead(this, e);
            }
        }

        public void OnNotificationChanged(object sender, NotificationChangedEventArgs e)
        {
            if (e.Characteristic.Uuid.Equals(_characteristic.Uuid.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                if (e.Status != PeripheralOperationStates.Success)
                    Logger.Error(TAG, string.Format("Change notification failed for characteristic{0}", _characteristic.Uuid));
                NotificationChanged(this, e);
            }
        }

        public void OnNotificationReceived(object sender, NotificationReceivedEventArgs e)
        {
            if (e.Characteristic.Uuid.Equals(_characteristic.Uuid.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                if (e.Status != PeripheralOperationStates.Success)
                    Logger.Error(TAG, string.Format("Receive notification failed for characteristic {0}", _characteristic.Uuid));
                NotificationReceived(this, e);
            }
        }

        /// <summary>
        /// Detaches the four Peripheral handlers. Until this runs, the Peripheral's events keep
        /// this object reachable, and its handlers keep running.
        /// </summary>
        public  void Dispose()
        {

            _peripheral.DataRead -= OnDataRead;
            _peripheral.DataWritten -= OnDataWritten;
            _peripheral.NotificationChanged -= OnNotificationChanged;
            _peripheral.NotificationReceived -= OnNotificationReceived;
        }

    }
}
