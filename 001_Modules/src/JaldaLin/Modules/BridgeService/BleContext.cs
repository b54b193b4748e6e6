namespace JaldaLin
{
    // The GATT profile a BleController speaks: the app writes to SendCharacteristicId and gets notifications from
    // ReceiveCharacteristicId; StatusCharacteristicId (ESP32 only) is read once on connect.
    public class BleContext
    {
        public string ServiceId { get; private set; }
        public string SendCharacteristicId { get; private set; }
        public string ReceiveCharacteristicId { get; private set; }
        public string StatusCharacteristicId { get; private set; }
        public string DescriptorId { get; private set; } = "00002902-0000-1000-8000-00805f9b34fb";

        public static BleContext CreateForBridge()
        {
            return new BleContext
            {
                ServiceId = "0a6c6c72-9ca6-ffaf-3440-b2dae8c86a65",
                SendCharacteristicId = "0a6c6c72-9ca6-ffaf-3440-b2dae8c86a66",
                ReceiveCharacteristicId = "0a6c6c72-9ca6-ffaf-3440-b2dae8c86a67",
                StatusCharacteristicId = "0a6c6c72-9ca6-ffaf-3440-b2dae8c86a68",
            };
        }

        public static BleContext CreateForPassOnControl()
        {
            return new BleContext
            {
                ServiceId = "5a4c0001-0000-1000-8000-00805f9b34fb",
                SendCharacteristicId = "5a4c0002-0000-1000-8000-00805f9b34fb",
                ReceiveCharacteristicId = "5a4c0002-0000-1000-8000-00805f9b34fb",
            };
        }
    }
}
