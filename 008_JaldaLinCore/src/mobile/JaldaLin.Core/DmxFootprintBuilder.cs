/*
 * Builds the text listing of a light's DMX footprint in two stages. BuildChannels lays out an
 * ordered list of channel kinds for the given table, pixel count and strobe count, and the fan
 * overload can append one Fan channel. PostProcess then turns each entry into one upper-cased line
 * holding its absolute DMX address and its label. Any channel kind that occurs more than once gets
 * a running number (a repeated red becomes red 1, red 2 and so on), while a kind that occurs once
 * stays unnumbered. Labels come from ChannelToString, which reads localized text for most kinds
 * and fixed English text for the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin {
	public static class DmxFootprintBuilder {

		/// <summary>
		/// Same result as the other overload with hasFan false.
		/// </summary>
		public static List <string> Build (int dmxAddress, int pixelCount, DmxTable table, int strobeCount) {
			var channels = BuildChannels (table, pixelCount, strobeCount);
			return PostProcess (channels, dmxAddress);
		}

		// With the fan run by DMX, the light takes one channel more, after the profile's channels.
		public static List <string> Build (int dmxAddress, int pixelCount, DmxTable table, int strobeCount, bool hasFan) {
			var channels = BuildChannels (table, pixelCount, strobeCount);
			if (hasFan) {
				channels.Add (DmxChannel.Fan);
			}
			return PostProcess (channels, dmxAddress);
		}

		/// <summary>
		/// A table not matched below yields an empty list. The two effect-mode tables add a fixed
		/// pattern and ignore pixelCount and strobeCount.
		/// </summary>
		private static List <DmxChannel> BuildChannels (DmxTable table, int pixelCount, int strobeCount) {
			var chs = new List <DmxChannel> ();

			// Each pixel's RGB is followed by a strobe while i is below strobeCount. Pixels past
			// the strobe count get an Empty placeholder instead, except the last pixel, which gets
			// nothing. Example: 3 pixels and 1 strobe give R G B S R G B (empty) R G B, which is
			// 11 channels.
			if (table == DmxTable.RGBSRGBS_0_0) {
				for (var i = 0; i < pixelCount; i++) {
					AddPattern (chs, DmxPatterns.RGB);
					if (strobeCount > i) {
						chs.Add (DmxChannel.Strobe);
					} else if (i + 1 < pixelCount) {
						chs.Add (DmxChannel.Empty);
					}
				}
				return chs;
			}

			// The RGB channels of all pixels come first, then strobeCount strobes at the end. For
			// example, 2 pixels and 2 strobes give R G B R G B S S.
			if (table == DmxTable.RGBRGBSS_1_1) {
				for (var i = 0; i < pixelCount; i++) {
					AddPattern (chs, DmxPatterns.RGB);
				}
				for (var i = 0; i < strobeCount; i++) {
					chs.Add (DmxChannel.Strobe);
				}
				return chs;
			}

			if (table == DmxTable.EFFECT_MODE_FIX_2_13) {
				AddPattern (chs, DmxPatterns.EFFECT_MODE_FIX);
				return chs;
			}

			if (table == DmxTable.EFFECT_MODE_RGB_3_14) {
				AddPattern (chs, DmxPatterns.EFFECT_MODE_RGB);
				return chs;
			}

			if (table == DmxTable.RGBAW_4_3) {
				AddPatternForPixels (chs, pixelCount, strobeCount, DmxPatterns.RGBAW);
				return chs;
			}

			if (table == DmxTable.RGBCCT_5_7) {
				AddPatternForPixels (chs, pixelCount, strobeCount, DmxPatterns.RGBCCT);
				return chs;
			}

			if (table == DmxTable.RGBW_6_2) {
				AddPatternForPixels (chs, pixelCount, strobeCount, DmxPatterns.RGBW);
				return chs;
			}

			if (table == DmxTable.DRGB_7_4) {
				AddPatternForPixels (chs, pixelCount, strobeCount, DmxPatterns.DRGB);
				return chs;
			}

			if (table == DmxTable.DRGBW_8_5) {
				AddPatternForPixels (chs, pixelCount, strobeCount, DmxPatterns.DRGBW);
				return chs;
			}

			if (table == DmxTable.DRGBAW_9_6) {
				AddPatternForPixels (chs, pixelCount, strobeCount, DmxPatterns.DRGBAW);
				return chs;
			}

			if (table == DmxTable.DCCTGMCRORGB_10_8) {
				AddPatternForPixels (chs, pixelCount, strobeCount, DmxPatterns.DCCTGMCRORGB_10);
				return chs;
			}

			if (table == DmxTable.DCCTGMHUESAT_11_9) {
				AddPatternForPixels (chs, pixelCount, strobeCount, DmxPatterns.DCCTGMHUESAT_11);
				return chs;
			}

			if (table == DmxTable.D16CCTGMCRGB_12_10) {
				AddPatternForPixels (chs, pixelCount, strobeCount, DmxPatterns.D16CCTGMCRGB_12);
				return chs;
			}

			if (table == DmxTable.D16CCTGMHSAT_13_11) {
				AddPatternForPixels (chs, pixelCount, strobeCount, DmxPatterns.D16CCTGMHSAT_13);
				return chs;
			}

			if (table == DmxTable.D16XY_14_12) {
				AddPatternForPixels (chs, pixelCount, strobeCount, DmxPatterns.D16XY_14);
				return chs;
			}

			return chs;
		}

		/// <summary>
		/// With strobeCount above 1, every pixel's pattern is followed by its own strobe, whatever
		/// the exact count. With exactly 1, a single strobe follows all pixels, and with 0 or less
		/// no strobe is added. Example with RGBW and 2 pixels: strobeCount 2 gives R G B W S R G B
		/// W S (10 channels), while strobeCount 1 gives 9.
		/// </summary>
		private static void AddPatternForPixels (List <DmxChannel> channels, int pixelCount, int strobeCount, DmxChannel[] pattern) {
			for (var i = 0; i < pixelCount; i++) {
				AddPattern (channels, pattern);
				if (strobeCount > 1) {
					channels.Add (DmxChannel.Strobe);
				}
			}
			if (strobeCount == 1) {
				channels.Add (DmxChannel.Strobe);
			}
		}

		private static void AddPattern (List <DmxChannel> channels, DmxChannel[] pattern) {
			foreach (var ch in pattern) {
				channels.Add (ch);
			}
		}

		/// <summary>
		/// The first pass counts how often each channel kind occurs.
		/// </summary>
		private static List <string> PostProcess (List <DmxChannel> channels, int dmxAddress) {
			var channelCount = new Dictionary <DmxChannel, int> ();
			foreach (var channel in channels) {
				if (channelCount.ContainsKey (channel)) {
					channelCount [channel] = channelCount [channel] + 1;
				} else {
					channelCount.Add (channel, 1);
				}
			}
			// Turns the counts into starting numbers: a kind seen once gets 0, meaning no number,
			// and a repeated kind starts at 1. ToList copies the keys before the loop writes
			// values back into the dictionary.
			foreach (var channel in channelCount.Keys.ToList ()) {
				channelCount [channel] = channelCount [channel] == 1 ? 0 : 1;
			}
			var list = new List <string> ();
			for (var i = 0; i < channels.Count; i++) {
				var channel = channels [i];
				var num = channelCount [channel];
				var str = ChannelToString (channel);
				// Empty is never numbered even when repeated. Each numbered kind's counter is
				// advanced after use, so the third red in the list gets 3.
				if (num > 0 && channel != DmxChannel.Empty) {
					str = string.Format ("{0} {1}", str, num);
					channelCount [channel] = num = num + 1;
				}
				// The address is dmxAddress plus the position in the list, so a start of 10 gives
				// 10:, 11:, 12: and so on.
				var addr = string.Format ("{0}:", dmxAddress + i);
				// The address text is left-aligned in 5 characters, then a space and the
				// upper-cased label follow. An Empty channel therefore produces only the padded
				// address and a trailing space.
				str = string.Format ("{0,-5} {1}", addr, str.ToUpper ());
				list.Add (str);
			}

			return list;
		}

		/// <summary>
		/// Most kinds map to localized strings; the others return fixed English text. Any value not
		/// listed throws.
		/// </summary>
		public static string ChannelToString (DmxChannel channel) {
			switch (channel) {
			case DmxChannel.Empty:
				return "";
			case DmxChannel.Red:
				return Localization.Current.dmx_channel_red;
			case DmxChannel.Green:
				return Localization.Current.dmx_channel_green;
			case DmxChannel.Blue:
				return Localization.Current.dmx_channel_blue;
			case DmxChannel.Dimmer:
				return Localization.Current.dmx_channel_dimmer;
			case DmxChannel.Amber:
				return Localization.Current.dmx_channel_amber;
			case DmxChannel.White:
				return Localization.Current.dmx_channel_white;
			case DmxChannel.CCT:
				return Localization.Current.dmx_channel_cct;
			case DmxChannel.Brightness:
				return Localization.Current.dmx_channel_brightness;
			case DmxChannel.IndexColor:
				return Localization.Current.dmx_channel_index_color;
			case DmxChannel.Program:
				return Localization.Current.dmx_channel_program;
			case DmxChannel.Speed:
				return Localization.Current.dmx_channel_speed;
			case DmxChannel.Fade:
				return Localization.Current.dmx_channel_fade;
			case DmxChannel.Direction:
				return Localization.Current.dmx_channel_direction;
			case DmxChannel.Size:
				return Localization.Current.dmx_channel_size;
			case DmxChannel.Offset:
				return Localization.Current.dmx_channel_offset;
			case DmxChannel.RestartProgram:
				return Localization.Current.dmx_channel_restart_program;
			case DmxChannel.Strobe:
				return Localization.Current.dmx_channel_strobe;
			case DmxChannel.Green_Magenta_Point:
				return "GREEN / MAGENTA POINT";
			case DmxChannel.Crossfade:
				return "CROSSFADE";
			case DmxChannel.Fan:
				return "FAN";
			case DmxChannel.Hue:
				return "HUE";
			case DmxChannel.Saturation:
				return "SATURATION";
			case DmxChannel.Dimmer16_Hi:
				return "DIMMER HI";
			case DmxChannel.Dimmer16_Lo:
				return "DIMMER LO";
			case DmxChannel.Hue16_Hi:
				return "HUE HI";
			case DmxChannel.Hue16_Lo:
				return "HUE LO";
			case DmxChannel.X_Hi:
				return "X HI";
			case DmxChannel.X_Lo:
				return "X LO";
			case DmxChannel.Y_Hi:
				return "Y HI";
			case DmxChannel.Y_Lo:
				return "Y LO";
			}
			throw new Exception (string.Format ("unknown dmx channel: {0}", channel));
		}

	}
}
