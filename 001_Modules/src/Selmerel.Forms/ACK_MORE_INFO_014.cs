namespace JaldaLin
{
    public class ACK_MORE_INFO_014 : AckPayload
    {
        public ACK_MORE_INFO_014()
        {
            Type = 0x0E;
        }

        public ACK_MORE_INFO_014(ack_014_more_info_t ack) : this()
        {
            LedTemperature = ack.LED_temperature_q7 / 128.0;
            MainboardTemperature = ack.mainboard_temperature_q7 / 128.0;
            TurnBy180 = (ack.flags & 1) != 0;
        }

        public double LedTemperature { get; set; }
        public double MainboardTemperature { get; set; }
        public bool TurnBy180 { get; set; }
    }
}
