/*
 * Plain int constants for effect numbers: built-in effects 0 to 16 are consecutive, random effects
 * sit in separate bands starting at 101, 121 and 141, and LAYERS stands apart at 999.
 */
namespace JaldaLin
{
    public static class EffectIndex
    {
        public const int STATIC_ONE_COLOR = 0;
        public const int STATIC_TWO_COLORS = 1;
        public const int STATIC_THREE_COLORS = 2;
        public const int STATIC_FOUR_COLORS = 3;
        public const int FADE_ONE_COLOR = 4;
        public const int FADE_TWO_COLORS = 5;
        public const int FADE_THREE_COLORS = 6;
        public const int FADE_FOUR_COLORS = 7;
        public const int RUNNING_SIMPLE = 8;
        public const int RUNNING_DOUBLE = 9;
        public const int RUNNING_TWO_COLORS = 10;
        public const int RUNNING_FLAG = 11;
        public const int RUNNING_DOUBLE_FLAG = 12;
        public const int SPIRAL_FOUR_COLORS = 13;
        public const int SPIRAL_TWO_COLORS = 14;
        public const int RAINBOW = 15;
        public const int FIRE = 16;

        /// <summary>
        /// The fading band skips 103, so RND_FADING_4 is 104 rather than the third consecutive
        /// value.
        /// </summary>
        public const int RND_FADING_1 = 101;
        public const int RND_FADING_2 = 102;
        public const int RND_FADING_4 = 104;

        public const int RND_MOVING_1 = 121;
        public const int RND_MOVING_2 = 122;
        public const int RND_MOVING_STROBE = 123;
        /// <summary>
        /// 141 and 143 leave 142 with no constant.
        /// </summary>
        public const int RND_MOVING_WITH_BG_SIMPLE = 141;
        public const int RND_MOVING_WITH_BG_STROBE = 143;

        public const int LAYERS = 999;
    }
}
