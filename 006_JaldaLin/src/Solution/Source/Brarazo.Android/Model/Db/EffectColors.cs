/*
 * Captures a program's four colors and its random chaser setting so they can be copied, kept as a
 * snapshot and later compared with that program. FromProgram takes the values as they are, while
 * FromProgramEditor first normalizes the chaser setting through ChaserConfig. EqualToProgramColors
 * checks a snapshot against a program.
 */
using Newtonsoft.Json;

namespace JaldaLin
{
    public class EffectColors
    {
        public TrueColor Color0 { get; set; }
        public TrueColor Color1 { get; set; }
        public TrueColor Color2 { get; set; }
        public TrueColor Color3 { get; set; }

        public int RandomChaserConfig { get; set; }

        private EffectColors() { }

        public EffectColors(EffectColors colors)
        {
            Color0 = colors.Color0;
            Color1 = colors.Color1;
            Color2 = colors.Color2;
            Color3 = colors.Color3;
            RandomChaserConfig = colors.RandomChaserConfig;
        }

        public static EffectColors FromProgram(IProgram program)
        {
            return new EffectColors
            {
                Color0 = program.GetColor(0),
                Color1 = program.GetColor(1),
                Color2 = program.GetColor(2),
                Color3 = program.GetColor(3),
                RandomChaserConfig = program.RandomChaserConfig
            };
        }

        /// <summary>
        /// Returns null for a null program, unlike FromProgram, which dereferences it directly. The
        /// chaser value is run through ChaserConfig with SetTimelineParams(0) and stored as
        /// GetDec's result, so it can differ from program.RandomChaserConfig.
        /// </summary>
        public static EffectColors FromProgramEditor(IProgram program)
        {
            if (program == null) return null;

            var chaserConfig = new ChaserConfig(program.RandomChaserConfig);
            chaserConfig.SetTimelineParams(0);

            var result = new EffectColors
            {
                Color0 = program.GetColor(0),
                Color1 = program.GetColor(1),
                Color2 = program.GetColor(2),
                Color3 = program.GetColor(3),
                RandomChaserConfig = chaserConfig.GetDec()
            };

            return result;
        }

        /// <summary>
        /// Colors are matched with ReferenceEquals, so separate color objects with equal values
        /// count as different. The chaser value is compared as a number.
        /// </summary>
        public bool EqualToProgramColors(IProgram program)
        {
            return ReferenceEquals(Color0, program.GetColor(0))
                && ReferenceEquals(Color1, program.GetColor(1))
                && ReferenceEquals(Color2, program.GetColor(2))
                && ReferenceEquals(Color3, program.GetColor(3))
                && RandomChaserConfig == program.RandomChaserConfig;
        }
    }
}
