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
            IsStandby = (ack.flags & 2) != 0;
            IsOnAC = (ack.flags & 4) != 0;
            Runtime = ack.runtime_h;
            DmxAddress = ack.dmx_address | (int)(ack.flags & 0x18) << 5; // flags bits 3-4 = address bits 8-9
            DmxPixels = (DmxPixels)ack.dmx_pixels;
            DmxTable = (DmxTable)ack.dmx_table;
            DmxStrobe = (DmxStrobe)ack.dmx_strobe;
            DmxFail = (DmxFailure)ack.dmx_fail;
            AcFailure = (DmxAcFailure)ack.ac_fail;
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
        public bool IsStandby { get; set; }
        public bool IsOnAC { get; set; }
        public int Runtime { get; set; }
        public int DmxAddress { get; set; }
        public DmxPixels DmxPixels { get; set; }
        public DmxTable DmxTable { get; set; }
        public DmxStrobe DmxStrobe { get; set; }
        public DmxFailure DmxFail { get; set; }
        public DmxAcFailure AcFailure { get; set; }
    }
}
