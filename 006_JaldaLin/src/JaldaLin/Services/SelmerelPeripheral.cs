/*
 * Models a scanned Bluetooth LE peripheral and manages the connection to it. SelmerelPeripheral
 * records scan results and derives its product key from the advertised name, using a prefix table
 * in SelmerelPeripheralHelper. For ESP32 products it reads its mode from the service data.
 * BleConnection registers the characteristic IDs with the peripheral, and Init then finds those
 * characteristics and enables notifications on the receive one. Only when a status characteristic
 * was given does Init also read the device status and wait for data on the receive characteristic
 * to decide whether pairing succeeded. Cancel stops those waits from another caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public class SelmerelPeripheral
    {
        public ConnectionState State { get; set; }
        public ProductKey ProdKey { get; }
        public string Identifier { get; }
        public short Rssi { get; }
        public string Name { get; set; }
        public int BatteryLevel { get; set; }
        public bool IsCharging { get; set; }
        public byte[] ServiceData { get; set; }
        public bool Pairing { get; set; }
        public uint Esp32Uuid { get; set; }

        /// <summary>
        /// For ESP32 products the mode is bit 0 of the first service-data byte. Missing or empty
        /// service data reads as disabled, since ElementAtOrDefault yields 0. Every other product
        /// reports true.
        /// </summary>
        public bool IsBlueModeEnabled
        {
            get
            {
                if (ProductId.IsEsp32(ProdKey))
                {
                    bool ret = false;
                    if (ServiceData != null)
                    {
                        ret = (ServiceData.ElementAtOrDefault(0) & 1) != 0;
                    }
                    return ret;
                }
                return true;
            }
        }
        public SelmerelPeripheral(string identifier, string name, short rssi)
        {
            // The product key is fixed at construction from the advertised name; changing Name
            // later does not update it.
            ProdKey = SelmerelPeripheralHelper.GetSelmerelPeripheralProductKey(name);
            State = ConnectionState.NotPaired;
            Identifier = identifier;
            Name = name;
            Rssi = rssi;
        }
        public override string ToString()
        {
            return $"[State:{State}, Name:{Name}, Identifier:{Identifier}, Rssi:{Rssi}, ProdId:{ProdKey}, Esp32Uuid:{Esp32Uuid}]";
        }
    }
    public static class SelmerelPeripheralHelper
    {
        /// <summary>
        /// Lower-cases the name with the invariant culture and returns the key of the first table
        /// entry that is a prefix of it. A null, empty or unmatched name gives ProductKey.None,
        /// while "PB15-A3" gives (47, 2). No key is a prefix of another, so at most one entry can
        /// match.
        /// </summary>
        public static ProductKey GetSelmerelPeripheralProductKey(string name)
        {
            ProductKey ret = ProductKey.None;
            if (!string.IsNullOrEmpty(name))
            {
                name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                foreach (var prod in BluetoothProducts)
                {
                    if (name.StartsWith(prod.Key, StringComparison.InvariantCulture))
                    {
                        ret = prod.Value;
                        break;
                    }
                }
            }
            return ret;
        }
        private static readonly BluetoothNamesMap BluetoothProducts = new BluetoothNamesMap
        {
            { "asterabox", new ProductKey(25, 1) },
            { "pb15",      new ProductKey(47, 2) },
            { "ax9",       new ProductKey(48, 1) },
            { "nyx",       new ProductKey(46, 3) },
            { "titan",     new ProductKey(38, 2) },
            { "helios",    new ProductKey(39, 2) },
        };

        private class BluetoothNamesMap : Dictionary<string, ProductKey> { }
    }
    public class BleConnection
    {
        private const string TAG = "Connection/BleConnection";

        private readonly string _serviceId;
        private readonly string _sendCharacteristicId;
        private readonly string _receiveCharacteristicId;
        private readonly string _statusCharacteristicId;

        /// <summary>
        /// Cancel and IsCancellationRequested act on this same validator, which runs both waits in
        /// Init.
        /// </summary>
        private readonly ConditionValidator _pairingConditionValidator;

        public BleCore.IPeripheral Peripheral { get; }
        public CommandReceiveBuffer Buffer { get; }

        public BleCore.ICharacteristic SendCharacteristic { get; private set; }
        public BleCore.ICharacteristic ReceiveCharacteristic { get; private set; }
        public BleCore.ICharacteristic StatusCharacteristic { get; private set; }

        public uint Esp32Uuid { get; private set; }
        public bool NotInBlueMode { get; private set; }
        public void OnDataReceived(string response)
        {
            Buffer.OnDataReceived(response);
        }

        public BleConnection(string serviceId, string sendCharacteristicId, string receiveCharacteristicId, string statusCharacteristicId, BleCore.IPeripheral peripheral)
        {
            Logger.Info(TAG, "serviceId:" + serviceId + ", sendCharacteristicId:" + sendCharacteristicId + ", receiveCharacteristicId:" + receiveCharacteristicId + ", statusCharacteristicId:" + statusCharacteristicId);

            Peripheral = peripheral;
            // The send and receive IDs are always registered. The status ID is added only when
            // present, and its presence later selects the ESP32 path in Init.
            Peripheral.CharacteristicIDs = new List<string> { sendCharacteristicId, receiveCharacteristicId };
            if (!string.IsNullOrEmpty(statusCharacteristicId))
            {
                Peripheral.CharacteristicIDs.Add(statusCharacteristicId);
            }

            _serviceId = serviceId;
            _sendCharacteristicId = sendCharacteristicId;
            _receiveCharacteristicId = receiveCharacteristicId;
            _statusCharacteristicId = statusCharacteristicId;

            Buffer = new CommandReceiveBuffer();
            _pairingConditionValidator = new ConditionValidator();
        }

        public bool IsCancellationRequested()
        {
            return _pairingConditionValidator.IsCancellationRequested();
        }

        public void Cancel()
        {
            Logger.Info(TAG);

            _pairingConditionValidator.Cancel();
        }

        /// <summary>
        /// Returns false as soon as a required characteristic is missing, notifications cannot be
        /// enabled, the status cannot be read, or cancellation is requested. Otherwise the result
        /// depends on whether the receive characteristic delivers data during one of the waits.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Init()
        {
            Logger.Info(TAG);

            // Esp32Uuid is reset so that a failed or non-ESP32 Init leaves 0 rather than an
            // earlier status value.
            Esp32Uuid = 0;

            SendCharacteristic = Peripheral.FindCharacteristic(_sendCharacteristicId);
            if (SendCharacteristic == null)
            {
                Logger.Error(TAG, "SendCharacteristic == null");
                return false;
            }

            ReceiveCharacteristic = Peripheral.FindCharacteristic(_receiveCharacteristicId);
            if (ReceiveCharacteristic == null)
            {
                Logger.Error(TAG, "ReceiveCharacteristic == null");
                return false;
            }

            if (!string.IsNullOrEmpty(_statusCharacteristicId))
            {
                StatusCharacteristic = Peripheral.FindCharacteristic(_statusCharacteristicId);
                if (StatusCharacteristic == null)
                {
                    Logger.Error(TAG, "StatusCharacteristic == null");
                    return false;
                }
            }

            Logger.Info(TAG, "Uuids:: send:" + SendCharacteristic?.Uuid + ", receive:" + ReceiveCharacteristic?.Uuid + ", status:" + StatusCharacteristic?.Uuid);

            // Notifications on the receive characteristic are enabled before the waits below,
            // which check its Value.
            var receiveNotificationChanged = Peripheral.ChangeNotification(ReceiveCharacteristic, true);
            Logger.Info(TAG, $"receiveNotificationChanged:{receiveNotificationChanged}");
            if (receiveNotificationChanged != BleCore.BleResult.Success)
            {
                Logger.Warn(TAG, "receiveNotificationChanged != BleResult.Success");
                return false;
            }

            bool esp32 = StatusCharacteristic != null;
            Logger.Info(TAG, $"esp32:{esp32}");

            // Without a status characteristic there is no pairing wait, so enabling notifications
            // is enough.
            if (!esp32)
            {
                return true;
            }

            var status = await ReadStatus();
            if (!status.HasValue)
            {
                Logger.Error(TAG, "status == null");
                return false;
            }

            Logger.Info(TAG, $"status:{status}");

            // Bit 0 of the status flags is the blue-mode flag, the same bit IsBlueModeEnabled
            // reads from service data.
            bool blueMode = (status.Value.flags & 1u) != 0;
            Esp32Uuid = status.Value.uuid;

            // read notifications
            var paired = await _pairingConditionValidator.Run(() =>
            {
                ReceiveCharacteristic.ReadData();

                return ReceiveCharacteristic.Value.Any();
            }, 3000, 200);

            Logger.Info(TAG, $"paired:{paired}");

            if (_pairingConditionValidator.IsCancellationRequested())
            {
                Logger.Info(TAG, "cancellation requested");
                return false;
            }

            if (paired)
            {
                return true;
            }

            // The device is neither paired nor in blue mode. NotInBlueMode lets the caller tell
            // this failure apart from a timeout or a cancellation.
            if (!blueMode)
            {
                NotInBlueMode = true;
                return false;
            }

            // read notifications
            var validated = await _pairingConditionValidator.Run(() =>
             {
                 ReceiveCharacteristic.ReadData();

                 return ReceiveCharacteristic.Value.Any();
             }, 30000, 200);
            Logger.Info(TAG, $"validated:{validated}");

            if (_pairingConditionValidator.IsCancellationRequested())
            {
                Logger.Info(TAG, "cancellation requested");
                return false;
            }

            return validated;
        }

        public void DiscoverServices()
        {
            Logger.Info(TAG);

            Peripheral.DiscoverServices(new[] { _serviceId });
        }

        private async System.Threading.Tasks.Task<BleCore.Esp32Status?> ReadStatus()
        {
            Logger.Info(TAG);

            // Waits up to 10000 ms for the status read. A timeout yields null bytes and therefore
            // a null status.
            var bytes = await ReadCharacteristic(StatusCharacteristic, 10000);

            Logger.Info(TAG, "bytes:" + bytes.ToLoggerString());

            BleCore.Esp32Status? ret = null;
            if (bytes != null && bytes.Any())
            {
                ret = SequentialStructParser.GetStruct<BleCore.Esp32Status>(bytes);
            }

            Logger.Info(TAG, $"result:{ret}");

            return ret;
        }

        /// <summary>
        /// Turns the event-based read into a task. The DataRead handler completes it with the
        /// characteristic's Value, and a Task.Delay of timeout ms completes it with null if no read
        /// arrives first. TrySetResult lets whichever happens first win.
        /// </summary>
        private async System.Threading.Tasks.Task<byte[]> ReadCharacteristic(BleCore.ICharacteristic characteristic, int timeout)
        {
            Logger.Info(TAG);

            var tcs = new System.Threading.Tasks.TaskCompletionSource<byte[]>();

            var cts = new System.Threading.CancellationTokenSource();

            EventHandler<BleCore.DataReadEventArgs> handler = null;
            handler = (e, sender) =>
            {
                // Cancelling the token makes Task.Delay throw, and the catch below absorbs that.
                // The method then returns the read bytes without waiting out the timeout.
                cts.Cancel();

                var bytes = characteristic?.Value;

                Logger.Info(TAG, "bytes:" + bytes.ToLoggerString());

                tcs.TrySetResult(bytes);

                // The handler removes itself, so later DataRead events do not reach this finished
                // read.
                characteristic.DataRead -= handler;
                handler = null;
            };

            // The handler is subscribed before ReadData so that a reply arriving immediately is
            // not missed.
            characteristic.DataRead += handler;
            Peripheral?.ReadData(characteristic);

            try
            {
                await System.Threading.Tasks.Task.Delay(timeout, cts.Token);

                tcs.TrySetResult(null);
            }
            catch (Exception)
            {
                Logger.Warn(TAG);
            }

            return await tcs.Task;
        }
    }
}
