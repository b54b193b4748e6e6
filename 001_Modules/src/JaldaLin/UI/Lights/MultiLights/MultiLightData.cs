namespace JaldaLin
{
    // What the selected lights of the multi-light page have in common: each value is the common one, or its
    // "no change" default when the lights differ.
    public class MultiLightData
    {
        public Accumulator<bool> IsProductFound;
        public Accumulator<bool> IsArmed;
        public Accumulator<silent_state_t> AlarmSilent;
        public Accumulator<bool> IsIdentified;
        public Accumulator<bool> IsStandby;
        public Accumulator<bool> IsPoweredOn;
        public Accumulator<bool> CrmxPaired;
        public Accumulator<bool> IsCrmxInstalled;
        public Accumulator<bool> HasXlr;
        public Accumulator<DmxAcFailure> AcFailure;
        public Accumulator<DmxDimmerCurve> DmxDimmerCurve;
        public Accumulator<DmxFailure> DmxFail;
        public Accumulator<DmxTable> DmxTable;
        public Accumulator<DmxStrobe> DmxStrobe;
        public Accumulator<int> DmxAddress;
        public Accumulator<int> Runtime;
        public Accumulator<int> DmxInputMode;
        public Accumulator<int> PixelCountQuarter;
        public Accumulator<int> PixelCountHalf;
        public Accumulator<int> PixelCountAll;
        public Accumulator<DmxPixels> DmxPixels;
        public Accumulator<bool> TurnBy180;
        public Accumulator<intext_batt_mode_e> IntExtBattMode;
        public Accumulator<fan_ctrl_mode_e> FanMode;
        public Accumulator<DmxFan> FanByDmx;
        public Accumulator<bool> EnableBlueModeByIR;
        public Accumulator<bool> PwmHighSpeed;
        public Accumulator<float> PwmFps;
        public Accumulator<float> PwmFreq;

        public MultiLightData()
        {
            Clear();
        }

        public void Clear()
        {
            IsProductFound = false;
            IsArmed = false;
            AlarmSilent = silent_state_t.ALARM_SIREN_OFF;
            IsIdentified = false;
            IsStandby = false;
            IsPoweredOn = false;
            CrmxPaired = false;
            IsCrmxInstalled = false;
            HasXlr = false;
            AcFailure = (DmxAcFailure)(-1);
            DmxDimmerCurve = (DmxDimmerCurve)(-1);
            DmxFail = (DmxFailure)(-1);
            DmxTable = (DmxTable)(-1);
            DmxStrobe = (DmxStrobe)(-1);
            DmxAddress = -2;
            Runtime = -1;
            DmxInputMode = DmxInputSelect.NOT_SET;
            PixelCountQuarter = 1;
            PixelCountHalf = 1;
            PixelCountAll = 1;
            DmxPixels = (DmxPixels)(-1);
            TurnBy180 = false;
            IntExtBattMode = intext_batt_mode_e.INTEXT_BATT_MODE_NONE;
            FanMode = fan_ctrl_mode_e.FAN_CTRL_MODE_NONE;
            FanByDmx = DmxFan.NoChange;
            EnableBlueModeByIR = false;
            PwmHighSpeed = false;
            PwmFps = 0;
            PwmFreq = 0;
        }
    }
}
