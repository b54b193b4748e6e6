/*
 * Holds one effect's settings as plain public fields. The constructor sets the strobe, speed,
 * chaser and BPM settings to zero and StrobeOverride to false. Every other field keeps its
 * language default.
 */
namespace JaldaLin
{
    public class Effect
    {
        public int EffectId;
        public string Name;
        public bool ChaserEnabled;
        public int ChaserConfig;
        public int Value;
        public int BPMRange;
        public int DefaultStrobe;
        public int ColorsCount;
        public int StrobePermission;
        public bool HasBackground;
        public bool StrobeOverride;
        public int SpeedMode;

        public Effect()
        {
            DefaultStrobe = 0;
            StrobeOverride = false;
            SpeedMode = 0;
            ChaserConfig = 0;
            BPMRange = 0;
        }
    }
}
