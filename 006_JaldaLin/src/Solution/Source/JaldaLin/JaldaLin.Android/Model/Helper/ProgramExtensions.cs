/*
 * Turns a program's FunctionType into the label for its tile, taking the text from
 * Localization.Current. NONE and any unlisted type give an empty string.
 */
namespace JaldaLin
{
    public static class ProgramExtensions
    {
        public static string GetFunctionName(this IProgram program)
        {
            switch (program.FunctionType)
            {
                case ProgramFunction.BLACKOUT: return Localization.Current.program_tile_blackout;
                case ProgramFunction.NONE: return string.Empty;
                // The tap-sync label puts the current BPM on a second line.
                case ProgramFunction.TAP_SYNC: return Localization.Current.program_tile_tapsync + "\n" + TapSyncHelper.GetBPM();
                case ProgramFunction.STROBE_FLASH: return Localization.Current.program_tile_strobeflash;

                default: return string.Empty;
            }
        }
    }
}
