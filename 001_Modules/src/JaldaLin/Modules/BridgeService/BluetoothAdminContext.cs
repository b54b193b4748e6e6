namespace JaldaLin
{
    public class BluetoothAdminContext
    {
        // The uuid under which a bridge's advertisement carries its service data (byte0 bit0 = blue mode).
        public string ServiceId { get; private set; }

        public static BluetoothAdminContext CreateForBridge()
        {
            return new BluetoothAdminContext { ServiceId = "00002a8c-0000-1000-8000-00805f9b34fb" };
        }
    }
}
