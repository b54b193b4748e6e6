/*
 * Wraps one Android GATT service of a peripheral. The constructor builds one Characteristic
 * wrapper per platform characteristic, once. Lookups by UUID are then served from that list.
 * Dispose disposes every wrapper. Clear only empties the list and does not dispose the wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Bluetooth;

namespace JaldaLin.BleCore.Droid
{
    internal class Service : IService, IDisposable
    {
        private const string TAG = "BleCore/Service";
        private readonly Peripheral _peripheral;
        private readonly BluetoothGattService _service;
        private readonly List<Characteristic> _characteristics;

        public Service(Peripheral peripheral, BluetoothGattService service)
        {
            _peripheral = peripheral;
            _service = service;

            _characteristics = new List<Characteristic>();
            // A null characteristic collection leaves the service with an empty list and a logged
            // warning instead of failing construction.
            if (service.Characteristics is null)
            {
                Logger.Warn(TAG, $"The service {service.Uuid} has no characteristics");
                return;
            }

            foreach (var x in service.Characteristics)
                _characteristics.Add(new Characteristic(_peripheral, x));
        }

        public ICharacteristic GetCharacteristic(string uuid)
        {
            // Matching uses BleUuid.Equals. If several characteristics share a UUID, the first in
            // platform order wins. If none match, null is returned.
            var result = _characteristics.Where(x => BleUuid.Equals(x.Uuid, uuid));
            return result.Count() == 0 ? null : result.First();
        }

        public void Clear() => _characteristics.Clear();

        public IEnumerable<ICharacteristic> Characteristics => _characteristics;

        public string Uuid => _service.Uuid.ToString();

        public void Dispose()
        {
            foreach (var x in _characteristics) x.Dispose();
        }
    }
}
