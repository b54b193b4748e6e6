/*
 * Hex and bit helpers: GetBytes reads count two-character hex pairs starting at character index
 * start, e.g. "0A1F" from 0 with count 2 gives {10, 31}. CheckBit tests one bit of a flag word.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin {
	public static class FileTransferUtils {
		public static byte[] GetBytes(string s, int start, int count) {
			var result = new byte[count];
			for (var i = 0; i < count; i++) {
				string es = s.Substring(start + i * 2, 2);
				byte b = Convert.ToByte("0x" + es, 16);
				result[i] = b;
			}

			return result;
		}

		public static bool CheckBit(int bit, ushort flags) {
			return (flags & (1 << bit)) > 0;
		}
	}
}
