using System.Linq;

namespace JaldaLin
{
    public static class PinGenerator
    {
        private static ushort Crc16UpdateBt(ushort crc, ushort a)
        {
            crc ^= a;
            for (var i = 0; i < 8; ++i)
            {
                if ((crc & 1) == 1)
                {
                    crc = (ushort) ((crc >> 1) ^ 0x9A78);
                }
                else
                {
                    crc >>= 1;
                }
            }
            return crc;
        }

        private static ushort PinLfsr(ushort start, ushort b1, ushort b2, ushort b3)
        {
            ushort bit;
            var count = ((uint) b1 << 16) | ((uint) b2 << 8) | b1;
            var current = start;
            for (uint i = 0; i < count; i++)
            {
                bit = (ushort) (((current >> 0) ^ (current >> 7) ^ (current >> 8) ^ (current >> 9) ^
                                 (current >> 13) ^ (current >> 14) ^ (current >> 15)) & 1);
                current = (ushort) ((current >> 1) | (bit << 15));
            }
            return current;
        }

        private static ushort GetPin(byte prodId, byte sn1, byte sn2)
        {
            return (ushort) (PinLfsr(Crc16UpdateBt(Crc16UpdateBt(Crc16UpdateBt(0xFFFF, prodId), sn1), sn2),
                                     prodId, sn1, sn2)%10000);
        }

        public static string Generate(string boxName)
        {
            ushort pin;
            uint sn123;
            if (!uint.TryParse(boxName.Split().Last(), out sn123))
            {
                return string.Empty;
            }

            var sn2 = System.Convert.ToByte((sn123 >> 8) & 0xFF);
            var sn3 = System.Convert.ToByte(sn123 & 0xFF);
            pin = GetPin(25, sn2, sn3);

            return pin.ToString("D6");
        }
    }
}
