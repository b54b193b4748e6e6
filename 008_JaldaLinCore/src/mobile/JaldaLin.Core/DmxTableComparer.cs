/*
 * Provides orderings that put the two effect-mode tables and the two effect-mode profiles after
 * every other value and otherwise sort by enum order. Alongside them are the profile info record
 * and the dictionary shapes that map pixels, strobe and table to profiles.
 * DmxProfileInfoMap.AddProfile builds one info entry per profile and keeps the first entry when a
 * profile repeats.
 */
using System;
using System.Collections.Generic;

namespace JaldaLin {
	public class DmxTableComparer : IComparer<DmxTable> {
		public int Compare (DmxTable x, DmxTable y) {
			// Two effect-mode values fall through and compare by enum order with each other. An
			// effect-mode value sorts after any non-effect value.
			if ((x == DmxTable.EFFECT_MODE_FIX_2_13 || x == DmxTable.EFFECT_MODE_RGB_3_14) && y != DmxTable.EFFECT_MODE_FIX_2_13 && y != DmxTable.EFFECT_MODE_RGB_3_14) {
				return 1;
			}
			if ((y == DmxTable.EFFECT_MODE_FIX_2_13 || y == DmxTable.EFFECT_MODE_RGB_3_14) && x != DmxTable.EFFECT_MODE_FIX_2_13 && x != DmxTable.EFFECT_MODE_RGB_3_14) {
				return -1;
			}
			return x.CompareTo (y);
		}
	}

	public class DmxProfileComparer : IComparer<DmxProfile> {
		public int Compare (DmxProfile x, DmxProfile y) {
			if ((x == DmxProfile.i15_Effect_Mode_FIX || x == DmxProfile.i16_Effect_Mode_RGB) && y != DmxProfile.i15_Effect_Mode_FIX && y != DmxProfile.i16_Effect_Mode_RGB) {
				return 1;
			}
			if ((y == DmxProfile.i15_Effect_Mode_FIX || y == DmxProfile.i16_Effect_Mode_RGB) && x != DmxProfile.i15_Effect_Mode_FIX && x != DmxProfile.i16_Effect_Mode_RGB) {
				return -1;
			}
			return x.CompareTo (y);
		}
	}

	public class DmxProfileInfo {
		public bool AX;
		public DmxPixels Pixels;
		public DmxStrobe Strobe;
		public DmxTable Table;
		public DmxProfile Profile;
		public DmxFan Fan;
		public string Text {
			get;
			set;
		}
	}

	public class DmxTableMap : Dictionary <DmxTable, DmxProfile> { }

	public class DmxStrobeMap : Dictionary <DmxStrobe, DmxTableMap> { }

	public class DmxPixelsTableMap : Dictionary <DmxPixels, DmxTableMap> { }

	public class DmxPixelsStrobeMap : Dictionary <DmxPixels, DmxStrobeMap> { }

	public class DmxProfileInfoMap : Dictionary <DmxProfile, DmxProfileInfo> {

		public void AddProfile (bool ax, DmxPixels pixels, DmxStrobe strobe, DmxTable table, DmxProfile profile) {
			var prof = new DmxProfileInfo {
				AX = ax,
				Pixels = pixels,
				Strobe = strobe,
				Table = table,
				Profile = profile,
				Text = DmxProfileStrings.FormatProfile (profile)
			};
			// A repeat of one of the four listed profiles is ignored silently. Any other repeat
			// calls Debugger.Break and is not added either.
			if (ContainsKey (profile)) {
				switch (profile) {
				case DmxProfile.i15_Effect_Mode_FIX:
				case DmxProfile.i16_Effect_Mode_RGB:
				case DmxProfile.i1002_UNKNOWN:
				case DmxProfile.i1003_UNKNOWN:
					return;
				}
				System.Diagnostics.Debugger.Break ();
			} else {
				// i0_UNKNOWN and o0_UNKNOWN are never stored.
				switch (profile) {
				case DmxProfile.i0_UNKNOWN:
				case DmxProfile.o0_UNKNOWN:
					return;
				}
				Add (profile, prof);
			}
		}
	}
}
