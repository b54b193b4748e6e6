/*
 * Fixed channel orders that DmxFootprintBuilder copies into a footprint. For the per-pixel tables,
 * one array is one pixel and is copied once per pixel; for the effect modes, one array is the
 * whole fixture. Array order is DMX channel order, so reordering an entry shifts every later
 * address and label in the listing. The builder only reads these shared arrays.
 */
namespace JaldaLin {
	public static class DmxPatterns {

		public static readonly DmxChannel[] RGB = new DmxChannel[] {
			DmxChannel.Red, DmxChannel.Green, DmxChannel.Blue
		};

		public static readonly DmxChannel[] DRGB = new DmxChannel[] {
			DmxChannel.Dimmer, DmxChannel.Red, DmxChannel.Green, DmxChannel.Blue
		};

		public static readonly DmxChannel[] DRGBW = new DmxChannel[] {
			DmxChannel.Dimmer, DmxChannel.Red, DmxChannel.Green, DmxChannel.Blue, DmxChannel.White
		};

		public static readonly DmxChannel[] DRGBAW = new DmxChannel[] {
			DmxChannel.Dimmer, DmxChannel.Red, DmxChannel.Green, DmxChannel.Blue, DmxChannel.Amber, DmxChannel.White
		};

		public static readonly DmxChannel[] RGBW = new DmxChannel[] {
			DmxChannel.Red, DmxChannel.Green, DmxChannel.Blue, DmxChannel.White
		};

		public static readonly DmxChannel[] RGBAW = new DmxChannel[] {
			DmxChannel.Red, DmxChannel.Green, DmxChannel.Blue, DmxChannel.Amber, DmxChannel.White
		};

		/// <summary>
		/// Six channels per pixel, with CCT, Brightness and IndexColor after the colors.
		/// </summary>
		public static readonly DmxChannel[] RGBCCT = new DmxChannel[] {
			DmxChannel.Red, DmxChannel.Green, DmxChannel.Blue, DmxChannel.CCT, DmxChannel.Brightness, DmxChannel.IndexColor
		};

		/// <summary>
		/// Thirteen channels: nine control channels, then four IndexColor channels, which
		/// PostProcess numbers 1 to 4. Strobe here stays unnumbered because it occurs once in the
		/// list.
		/// </summary>
		public static readonly DmxChannel[] EFFECT_MODE_FIX = new DmxChannel[] {
			DmxChannel.Brightness, DmxChannel.Strobe, DmxChannel.Program, DmxChannel.Speed,
			DmxChannel.Fade, DmxChannel.Direction, DmxChannel.Size, DmxChannel.Offset, DmxChannel.RestartProgram, DmxChannel.IndexColor, DmxChannel.IndexColor, DmxChannel.IndexColor, DmxChannel.IndexColor
		};

		/// <summary>
		/// Twenty-one channels: the same nine control channels, then four RGB triples. Red, Green
		/// and Blue are therefore each numbered 1 to 4.
		/// </summary>
		public static readonly DmxChannel[] EFFECT_MODE_RGB = new DmxChannel[] {
			DmxChannel.Brightness, DmxChannel.Strobe, DmxChannel.Program, DmxChannel.Speed, DmxChannel.Fade, DmxChannel.Direction, DmxChannel.Size, DmxChannel.Offset, DmxChannel.RestartProgram, DmxChannel.Red, DmxChannel.Green, DmxChannel.Blue, DmxChannel.Red, DmxChannel.Green, DmxChannel.Blue, DmxChannel.Red, DmxChannel.Green, DmxChannel.Blue, DmxChannel.Red, DmxChannel.Green, DmxChannel.Blue
		};

		/// <summary>
		/// Seven channels. The per-pixel tables repeat these, so a 2-pixel profile numbers each
		/// kind 1 and 2.
		/// </summary>
		public static readonly DmxChannel[] DCCTGMCRORGB_10 = new DmxChannel[] {
			DmxChannel.Dimmer, DmxChannel.CCT, DmxChannel.Green_Magenta_Point, DmxChannel.Crossfade, DmxChannel.Red, DmxChannel.Green, DmxChannel.Blue
		};

		public static readonly DmxChannel[] DCCTGMHUESAT_11 = new DmxChannel[] {
			DmxChannel.Dimmer, DmxChannel.CCT, DmxChannel.Green_Magenta_Point, DmxChannel.Hue, DmxChannel.Saturation
		};

		/// <summary>
		/// Dimmer16_Hi comes before Dimmer16_Lo, so the HI label takes the lower address.
		/// </summary>
		public static readonly DmxChannel[] D16CCTGMCRGB_12 = new DmxChannel[] {
			DmxChannel.Dimmer16_Hi, DmxChannel.Dimmer16_Lo, DmxChannel.CCT, DmxChannel.Green_Magenta_Point, DmxChannel.Crossfade, DmxChannel.Red, DmxChannel.Green, DmxChannel.Blue
		};

		public static readonly DmxChannel[] D16CCTGMHSAT_13 = new DmxChannel[] {
			DmxChannel.Dimmer16_Hi, DmxChannel.Dimmer16_Lo, DmxChannel.CCT, DmxChannel.Green_Magenta_Point, DmxChannel.Hue16_Hi, DmxChannel.Hue16_Lo, DmxChannel.Saturation
		};

		public static readonly DmxChannel[] D16XY_14 = new DmxChannel[] {
			DmxChannel.Dimmer16_Hi, DmxChannel.Dimmer16_Lo, DmxChannel.X_Hi, DmxChannel.X_Lo, DmxChannel.Y_Hi, DmxChannel.Y_Lo
		};

	}
}
