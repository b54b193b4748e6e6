namespace JaldaLin
{
    public class BatteryUpdateData
    {
        public BatteryUpdateData(bool invalid, bool isCharging, int level, bool isBox8)
        {
            Invalid = invalid;
            IsCharging = isCharging;
            Level = level;
            IsBox8 = isBox8;
        }

        public bool Invalid { get; }
        public bool IsCharging { get; }
        public int Level { get; }
        public bool IsBox8 { get; }
    }
}
