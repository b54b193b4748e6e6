/*
 * Encodes a number up to 0x7FFF as one byte when it is at most 127, otherwise as two bytes. The
 * first holds the low seven bits with the top bit set, the second the bits above them. Decompress2
 * reverses the two-byte form.
 */
using System.Diagnostics;

namespace JaldaLin
{
    public static class CompressedNumberFormat
    {
        public static byte[] Compress(ushort v)
        {
            {
                Compress2(v, out byte b, out byte b1);
                if (v <= 127)
                    return new byte[] { b };
                else
                    return new byte[] { b, b1 };
            }
        }
        private static void Compress2(ushort v, out byte first, out byte second)
        {
            if (v > 0x7FFF) Debugger.Break();
            first = (byte)(v & 0x7F);
            second = 0;
            if (v <= 0x7F)
            {
                second = 0;
                return;
            }

            first |= (byte)(0x80);
            if ((v & 0x8000) != 0)
            {
                second = (byte)(0xFF);
                return;
            }
            // For v up to 0x7FFF this equals v >> 7. For example 300 gives 0xAC then 0x02, and
            // Decompress2 rebuilds 0x2C | (2 << 7) = 300.
            second = (byte)(((v & 0x7F00) >> 7) | ((v & 0x80) == 0 ? 0 : 0x01)); // 0x80 need 1 for first bit 
        }

        public static ushort Decompress2(byte first, byte second)
        {
            if (first > 127) return (ushort)((first & 0x7F) | (second << 7));
            return first;
        }
    }
}
