/*
 * Pure helpers that read, flip, clear or set one bit of a byte and return the result. Index 0 is
 * the least significant bit.
 */
namespace JaldaLin
{
    public static class BitUtils
    {
        public static byte GetBit(byte value, int index)
        {
            return (byte)((value & (1 << index)) == 0 ? 0 : 1);
        }

        public static byte ToggleBit(byte value, int index)
        {
            // Shift binds tighter than XOR, so this is value ^ (1 << index); e.g. 0b0101 with
            // index 2 gives 0b0001.
            return (byte)(value ^ 1 << index);
        }

        public static byte ResetBit(byte value, int index)
        {
            return (byte)(value & (~(1 << index)));
        }

        public static byte SetBit(byte value, int index)
        {
            return (byte)(value | (1 << index));
        }
    }
}
