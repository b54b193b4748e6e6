/*
 * Helpers for the Crmx commands. They forward info responses to one optional listener, convert the
 * 81-bit channel blacklist to and from bytes, and build link-key payloads from an eight-digit key
 * string. The blacklist codecs serve the coexistence popup and BlackList_1508.
 * GetLinkKey141Payload relies on ParseLinkKey to validate the key before building bytes.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Selmerel.Core;

namespace JaldaLin
{
    public static class CrmxTools
    {
        private const string TAG = "Crmx/CrmxTools";

        /// <summary>
        /// There is a single static listener, and notifications are dropped while it is null.
        /// </summary>
        public static ICrmxStatusListener StatusListener;
        public const int BLACKLIST_PAYLOAD_LENGTH = 11;
        public const int BLACKLIST_COUNT = 81;

        public static void OnInfoResponse_127(bool changed)
        {
            Logger.Info(TAG, $"changed:{changed}");
            StatusListener?.OnInfoResponse_127(changed);
        }

        public static byte[] BlacklistGetReadBytes()
        {
            var input = new byte[BLACKLIST_PAYLOAD_LENGTH];
            for (int i = 0; i < input.Length; i++)
            {
                // All bits set; BlackList_1508 sends this when no payload is given.
                input[i] = 0xff;
            }

            return input;
        }

        public static byte[] BlacklistToBytes(bool[] bits)
        {
            var bitsLength = bits.Length;
            // Bits are packed least significant first: bit i goes to byte i / 8 at position i % 8.
            // 81 bits give 11 bytes, and the last byte uses only bit 0. With bits[1] and bits[9]
            // set, the output starts 0x02, 0x02.
            var byteLength = bitsLength / 8;
            if ((bitsLength % 8) != 0)
            {
                byteLength += 1;
            }

            var output = new byte[byteLength];
            int index = 0;
            int bit = 0;
            for (int i=0; i<bitsLength; i++)
            {
                if (bits[i])
                {
                    output[index] |= (byte) (1 << bit);
                }

                bit += 1;
                if (bit == 8)
                {
                    bit = 0;
                    index += 1;
                }
            }
            return output;
        }

        public static bool[] BlacklistFromBytes(byte[] input)
        {
            // Returns eight flags per byte, so 11 bytes decode to 88 flags, and callers index only
            // the ones they need.
            var byteLength = input.Length * 8;
            var output = new bool[byteLength];
            for (int i = 0; i < byteLength; i++)
            {
                var index = i / 8;
                var bit = i % 8;
                var match = (input[index] & (1 << bit)) != 0;
                output[i] = match;
            }

            return output;
        }

        public static byte[] ParseLinkKey(string key)
        {
            try
            {
                if ((key == null) || key.Length != 8)
                {
                    throw new Exception("Bad input");
                }

                var output = new byte[8];
                for (int i = 0; i < 8; i++)
                {
                    // Each character must parse alone as a byte, so only digits 0 to 9 pass;
                    // 12345678 gives bytes 1 through 8. Any failure returns null instead of
                    // throwing.
                    if (byte.TryParse(key.Substring(i, 1), out var b) == false)
                    {
                        throw new Exception("Bad character");
                    }

                    output[i] = b;
                }

                return output;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static byte[] GetLinkKey141Payload(bool lights, string key, bool mode, int universe)
        {
            var check = ParseLinkKey(key);
            if (check == null)
            {
                return null;
            }

            // With lights, the buffer is 27 bytes. Only the two-byte header, 8 key digits, mode
            // and universe are written, and the rest stays zero. Without lights, the 10 bytes are
            // filled exactly.
            var bytes = new byte[lights ? 27 : 10];
            var index = 0;
            if (lights)
            {
                bytes[index++] = 50; // 0x32
                bytes[index++] = 0;
            }
            for (int i = 0; i < 8; i++)
            {
                // The key has already passed ParseLinkKey, so this repeats the same digit check.
                if (byte.TryParse(key.Substring(i, 1), out var b) == false)
                {
                    Debugger.Break();
                }
                bytes[index++] = b;
            }

            bytes[index++] = (byte)(mode?1:0);
            // The cast keeps only the low 8 bits of universe, so 300 becomes 44.
            bytes[index++] = (byte)universe;

            return bytes;
        }

        public static string GetLumenRadioUniverseName(int num)
        {
            var universNames = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            // 0 gives A and 25 gives Z; anything outside 0 to 25 returns null.
            if (num >= 0 && num < universNames.Length)
            {
                return universNames.ElementAt(num).ToString();
            }

            return null;
        }
    }
}
