// Stands in for the Force.Crc32 package (Crc32.NET): the IEEE CRC-32 (reflected, poly 0xEDB88320) that
// DataChunkCollection appends over each firmware chunk.
namespace Force.Crc32
{
    public static class Crc32Algorithm
    {
        private static readonly uint[] Table = CreateTable();

        public static uint Append(uint initial, byte[] input, int offset, int length)
        {
            var crc = ~initial;
            for (var i = offset; i < offset + length; i++)
            {
                crc = Table[(crc ^ input[i]) & 0xFF] ^ (crc >> 8);
            }
            return ~crc;
        }

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                var c = n;
                for (var k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }
}
