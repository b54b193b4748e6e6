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
            PwmFreq = ack.pwm_freq / 32768f; // zoom factor of 2060/2063 (AntiFlickerSender)
            PwmFps = ack.pwm_fps / 32768f;
            BatteryCycles = ack.battery_cycles;
            DimmerCurve = (DmxDimmerCurve)ack.dimmer_curve;
        }

        public double LedTemperature { get; set; }
        public double MainboardTemperature { get; set; }
        public bool TurnBy180 { get; set; }
        public float PwmFreq { get; set; }
        public float PwmFps { get; set; }
        public int BatteryCycles { get; set; }
        public DmxDimmerCurve DimmerCurve { get; set; }
    }
}
