/*
 * Numeric helpers: a clockwise angle for a point, uppercase hex for a prefix of a byte array, a
 * CRC-16 over such a prefix, and an integer clamp.
 */
using System;

namespace JaldaLin
{
    public static class SelmerelUtils
    {
        public static double GetPointAngle(double dx, double dy)
        {
            // Degrees clockwise from the +dy axis, in 0 up to 360: (1,0) gives 90, (0,-1) gives
            // 180, (-1,-1) gives 225 and (-1,1) gives 315. With dx 0, Atan sees infinity, so (0,1)
            // gives 0; (0,0) gives NaN.
            double angle = Math.Atan(dy / dx) * 180.0 / Math.PI;
            if (dx >= 0 && dy >= 0)
            {
                angle = 90 - angle;
            }
            else if (dx >= 0 && dy < 0)
            {
                angle = Math.Abs(angle) + 90;
            }
            else if (dx < 0 && dy < 0)
            {
                angle = 90 - angle + 180;
            }
            else if (dx < 0 && dy >=0)
            {
                angle = Math.Abs(angle) + 270;
            }
            return angle;
        }

        private static readonly char[] HEX_ARRAY = "0123456789ABCDEF".ToCharArray();

        public static string bytesToHex(byte[] bytes, int length)
        {
            char[] hexChars = new char[length * 2];
            for (int j = 0; j < length; j++)
            {
                int v = bytes[j] & 0xFF;
                hexChars[j * 2] = HEX_ARRAY[v >> 4];
                hexChars[j * 2 + 1] = HEX_ARRAY[v & 0x0F];
            }
            return new string(hexChars);
        }

        /// <summary>
        /// Reflected CRC-16 with polynomial 0xA001 and start value 0xFFFF, taken over the first
        /// length bytes. Pass an earlier result as crc to continue over another chunk.
        /// </summary>
        public static int Crc16(byte[] bytes, int length, int crc = 0xffff)
        {
            for (int i = 0; i < length; i++)
            {
                byte b = bytes[i];
                crc ^= b & 0xff;
                for (int j = 0; j < 8; j++)
                {
                    if ((crc & 0x01) == 1)
                    {
                        crc >>= 1;
                        crc ^= 0xa001;
                    }
                    else
                    {
                        crc >>= 1;
                    }
                }
            }
            return crc;
        }

        public static int CheckRange(int value, int limit = 254)
        {
            // Clamps to the range 1..limit; e.g. 0 gives 1 and 300 gives 254.
            return Math.Min(limit, Math.Max(1, value));
        }
    }
}
