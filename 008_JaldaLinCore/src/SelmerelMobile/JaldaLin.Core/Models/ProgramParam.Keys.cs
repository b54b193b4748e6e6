namespace JaldaLin
{
    /// <summary>
    /// The parameter numbers of a program, as the box commands carry them (BoxCommandParam).
    /// </summary>
    public static partial class ProgramParam
    {
        public const int EFFECT = BoxCommandParam.EFFECT;
        public const int DIRECTION = BoxCommandParam.DIRECTION;
        public const int SPEED = BoxCommandParam.SPEED_16BIT;
        public const int FADE = BoxCommandParam.FADE;
        public const int STROBE = BoxCommandParam.STROBE;
        public const int BRIGHTNESS = BoxCommandParam.BRIGHTNESS;
        public const int EXT_AUX = BoxCommandParam.AUX;
        public const int RANDOM_CHASER_FADE = BoxCommandParam.RANDOM_CHASER_FADE;
        public const int RANDOM_CHASER_CONFIG = BoxCommandParam.RANDOM_CHASER_CONFIG;
        public const int RANDOM_CHASER_MAX_SPEED = BoxCommandParam.RANDOM_CHASER_SPEED;
        public const int COLOR_1_R = BoxCommandParam.RED_COLOR_1;
        public const int COLOR_1_G = BoxCommandParam.GREEN_COLOR_1;
        public const int COLOR_1_B = BoxCommandParam.BLUE_COLOR_1;
        public const int COLOR_2_R = BoxCommandParam.RED_COLOR_2;
        public const int COLOR_2_G = BoxCommandParam.GREEN_COLOR_2;
        public const int COLOR_2_B = BoxCommandParam.BLUE_COLOR_2;
        public const int COLOR_3_R = BoxCommandParam.RED_COLOR_3;
        public const int COLOR_3_G = BoxCommandParam.GREEN_COLOR_3;
        public const int COLOR_3_B = BoxCommandParam.BLUE_COLOR_3;
        public const int COLOR_4_R = BoxCommandParam.RED_COLOR_4;
        public const int COLOR_4_G = BoxCommandParam.GREEN_COLOR_4;
        public const int COLOR_4_B = BoxCommandParam.BLUE_COLOR_4;
        public const int BPM_RANGE = BoxCommandParam.BEAT_BPM_RANGE;
        public const int CROSSFADE_TIME = BoxCommandParam.S_CROSSFADE;
    }
}
