using System;
using System.Text;

namespace JaldaLin
{
    /// <summary>Bytes to and from the hex strings of the protocol ("0A1B..", two digits a byte).</summary>
    public static class HexConvert
    {
        public static string GetString(byte[] bytes, int count)
        {
            var builder = new StringBuilder(count * 2);
            for (int i = 0; i < count; i++)
            {
                builder.Append(bytes[i].ToString("X2"));
            }
            return builder.ToString();
        }

        /// <summary>The first size bytes of hex (CoreCrmxStatus reads its flags byte so).</summary>
        public static byte[] GetBytes(string hex, int size) => GetBytes(hex, 0, size);

        /// <summary>The bytes of hex from byte index start; size 0 = all of them, else exactly size bytes (zero padded).</summary>
        public static byte[] GetBytes(string hex, int start = 0, int size = 0)
        {
            var available = Math.Max(0, hex.Length / 2 - start);
            var bytes = new byte[size > 0 ? size : available];
            for (int i = 0; i < Math.Min(bytes.Length, available); i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring((start + i) * 2, 2), 16);
            }
            return bytes;
        }
    }
}
