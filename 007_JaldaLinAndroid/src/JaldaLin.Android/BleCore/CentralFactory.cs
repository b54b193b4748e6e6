/*
 * Implements ICentralFactory by building a new Central from the given descriptor UUID and optional
 * service UUID on each call.
 */
using Android.Bluetooth;
using Android.Bluetooth.LE;
using Android.Content;
using Android.OS;

namespace JaldaLin.BleCore.Droid
{
    public class CentralFactory : ICentralFactory
    {
        public ICentral GetCentral(string descriptorUuid, string serviceUuid = null)
        {
            return new Central(descriptorUuid, serviceUuid);
        }
    }
}
