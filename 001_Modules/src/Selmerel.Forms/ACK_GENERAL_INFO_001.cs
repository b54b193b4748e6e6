namespace JaldaLin
{
    public class ACK_GENERAL_INFO_001 : AckPayload
    {
        public ACK_GENERAL_INFO_001()
        {
            Type = 0x01;
        }

        public ACK_GENERAL_INFO_001(ack_001_general_info_t ack) : this()
        {
            ProdId = ack.prod_id;
            HwRev = ack.hw_rev;
            SerialNumber = ack.serial_number;
            var fw = ack.firmware_version ?? new byte[3];
            FirmwareVersionBuildNumber = (fw[0] << 16) | (fw[1] << 8) | fw[2];
            BatteryLevel = ack.battery_percent & 0x7F;
            IsCharging = (ack.battery_percent & 0x80) != 0;
            IsPoweredOn = (ack.flags & 1) == 0;
            Rssi = (sbyte)ack.rf_rssi;
            SetAddress = ack.set_address ?? new byte[4];
            Hours = ack.hour_counter;
        }

        public int ProdId { get; set; }
        public int HwRev { get; set; }
        public long SerialNumber { get; set; }
        public int FirmwareVersionBuildNumber { get; set; }
        public int BatteryLevel { get; set; }
        public bool IsCharging { get; set; }
        public bool IsPoweredOn { get; set; }
        public int Rssi { get; set; }
        public byte[] SetAddress { get; set; } = new byte[4];
        public int Hours { get; set; }
    }
}
