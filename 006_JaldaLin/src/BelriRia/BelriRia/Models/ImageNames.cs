/*
 * Holds the file names of bundled image assets as static strings, and builds per-product image
 * names from a numeric id, so callers share one spelling of each asset name.
 */
namespace JaldaLin
{
    public static class ImageNames
    {
        /// <summary>
        /// Embeds the id in decimal with no padding or checks, so 7 gives "modelID_7.png" and -3
        /// gives "modelID_-3.png".
        /// </summary>
        public static string GetProductImageName(int productId)
        {
            return $"modelID_{productId}.png";
        }

        /// <summary>
        /// These are static readonly fields rather than constants, so other assemblies read each
        /// value at run time instead of copying it in when they compile.
        /// </summary>
        public static readonly string chaser_dancer = "chaser_dancer.png";
        public static readonly string chaser_one_random_beam = "chaser_one_random_beam.png";
        public static readonly string chaser_two_random_beams = "chaser_two_random_beams.png";
        public static readonly string chaser_four_random_beams = "chaser_four_random_beams.png";
        public static readonly string chaser_random_beams_02 = "chaser_random_beams_02.png";
        public static readonly string chaser_random_beams_012 = "chaser_random_beams_012.png";
        public static readonly string chaser_one_spot = "chaser_one_spot.png";
        public static readonly string chaser_two_spots = "chaser_two_spots.png";
        public static readonly string chaser_four_spots = "chaser_four_spots.png";
        public static readonly string chaser_moving = "chaser_moving.png";
        public static readonly string flash = "flash.png";
        public static readonly string flash_mini = "flash_mini.png";
        public static readonly string tap_icon_big = "tap_icon_big.png";
        public static readonly string direct_control_function_icon2 = "direct_control_function_icon2.png";
        public static readonly string ic_tile_brightness_high = "ic_tile_brightness_high.png";
        /// <summary>
        /// The six size variants differ only in the trailing digit, 0 to 5.
        /// </summary>
        public static readonly string target_set_size_0 = "target_set_size_0.png";
        public static readonly string target_set_size_1 = "target_set_size_1.png";
        public static readonly string target_set_size_2 = "target_set_size_2.png";
        public static readonly string target_set_size_3 = "target_set_size_3.png";
        public static readonly string target_set_size_4 = "target_set_size_4.png";
        public static readonly string target_set_size_5 = "target_set_size_5.png";
        public static readonly string target_all = "target_all.png";
        public static readonly string __not__used__target_groups = "target_groups.png";
        public static readonly string target_tapping = "target_tapping.png";
    }
}
