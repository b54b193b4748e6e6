/*
 * Defines which parameter keys a program may store, and the bit flags that mark parameter groups
 * as excluded. Program.SetParam consults IsValid and drops any other key. Program.GetParamKeys
 * tests the mask bits to choose which keys to report.
 */
using System.Linq;

namespace JaldaLin
{
    public static partial class ProgramParam
    {
        /// <summary>
        /// IsValid is a linear scan of these 24 keys. Their order only matters for the index
        /// comments, not for lookups.
        /// </summary>
        public static readonly int[] KEYS =
        {
            /*  0 */ EFFECT, /*  1 */ DIRECTION, /*  2 */ SPEED, /*  3 */ FADE, /*  4 */ STROBE, /*  5 */ BRIGHTNESS, /*  6 */ EXT_AUX, /*  7 */ RANDOM_CHASER_FADE,
            /*  8 */ RANDOM_CHASER_CONFIG, /*  9 */ RANDOM_CHASER_MAX_SPEED, /* 10 */ COLOR_1_R, /* 11 */ COLOR_1_G, /* 12 */ COLOR_1_B, /* 13 */ COLOR_2_R,
            /* 14 */ COLOR_2_G, /* 15 */ COLOR_2_B, /* 16 */ COLOR_3_R, /* 17 */ COLOR_3_G, /* 18 */ COLOR_3_B, /* 19 */ COLOR_4_R, /* 20 */ COLOR_4_G, /* 21 */ COLOR_4_B,
            /* 22 */ BPM_RANGE, /* 23 */ CROSSFADE_TIME };
        public static bool IsValid(int key) { return KEYS.Contains(key); }
    }

    public class ProgramSelectiveMask
    {
        /// <summary>
        /// Bit flags combined into Program.SelectiveMask and tested with Program.IsMaskedOut. NONE
        /// excludes nothing. ALL sets the low 31 bits, so it stays a positive int and the "&gt; 0"
        /// test in IsMaskedOut holds for every flag.
        /// </summary>
        public const int NONE = 0,
                         ALL = 0x7FFFFFFF,
                         EFFECT = 0x00000001,
                         COLOR0 = 0x00000002,
                         COLOR1 = 0x00000004,
                         COLOR2 = 0x00000008,
                         COLOR3 = 0x00000010,
                         FADE = 0x00000020,
                         SPEED = 0x00000040,
                         STROBE = 0x00000080,
                         BRIGHTNESS = 0x00000100,
                         FLASHLATCH = 0x00000200,
                         EMPHASIS = 0x00000400,
                         SOFTNESS = 0x00000800,
                         AUTOBPM = 0x00001000,
                         SHOW_MASK = 0x00002000,
                         AUX = 0x00004000,
                         NAME = 0x00008000;
    }
}
