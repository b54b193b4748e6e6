/*
 * Holds an 8-bit chaser configuration both as an integer and as an array of its bits, most
 * significant first, and every setter keeps the two in step. Getters read single bits or bit
 * pairs, and GetEmphasis combines the timeline bits with the color wheel bit into one code.
 */
namespace JaldaLin
{
    public class ChaserConfig
    {
        private int _dec;
        /// <summary>
        /// _bin[0] is bit 7 and _bin[7] is bit 0. For example, 53 (00110101) is stored as
        /// {0,0,1,1,0,1,0,1}.
        /// </summary>
        private int[] _bin;

        public ChaserConfig(int dec)
        {
            _dec = dec;
            _bin = DecimalToBinary(dec);

        }

        public int GetDec()
        {
            return _dec;
        }

        public int GetColorWheel()
        {
            return _bin[6];
        }

        /// <summary>
        /// Setters expect 0 or 1. After any setter, _dec is rebuilt from the eight bits, so any
        /// bits above bit 7 in the constructor value are dropped.
        /// </summary>
        public void SetColorWheel(int value)
        {
            _bin[6] = value;
            _dec = BinaryToDecimal(_bin);

        }

        public int GetColorTable()
        {
            return _bin[7];
        }

        public void SetColorTable(int value)
        {
            _bin[7] = value;
            _dec = BinaryToDecimal(_bin);
        }

        public int GetTimelineParams()
        {
            return (_dec >> 4) & 3;
        }

        /// <summary>
        /// Writes bit 0 of value into bit 4 and bit 1 into bit 5, matching GetTimelineParams, which
        /// reads (dec &gt;&gt; 4) &amp; 3.
        /// </summary>
        public void SetTimelineParams(int value)
        {
            var bin = DecimalToBinary(value);
            _bin[3] = bin[7];
            _bin[2] = bin[6];
            _dec = BinaryToDecimal(_bin);
        }

        /// <summary>
        /// Bit 6 becomes the high digit and bit 7 the low one, so bit 7 set with bit 6 clear gives
        /// 1.
        /// </summary>
        public int GetStrobeOverride()
        {
            var bin = new int[2];
            bin[0] = _bin[1];
            bin[1] = _bin[0];
            return BinaryToDecimal(bin);
        }

        private int[] DecimalToBinary(int value)
        {
            int[] bin = new int[8];
            for (int i = 0; i < bin.Length; i++)
            {
                bin[bin.Length - 1 - i] = (value & (1 << i)) >> i;
            }
            return bin;
        }

        private int BinaryToDecimal(int[] value)
        {
            int dec = 0;
            int temp = 1;
            for (int i = value.Length - 1; i >= 0; i--)
            {
                dec = dec + temp * value[i];
                temp = temp * 2;
            }
            return dec;
        }

        /// <summary>
        /// Timing 0 gives 2 when the color wheel bit is clear and 3 otherwise; timing 1 gives 0 or
        /// 1 the same way; timing 2 gives 5 and timing 3 gives 4. Example: 18 (00010010) has timing
        /// 1 and color wheel 1, so the result is 1.
        /// </summary>
        public int GetEmphasis()
        {
            var timing = GetTimelineParams();
            var direction = GetColorWheel();
            var value = 0;
            switch (timing)
            {
                case 0:
                    switch (direction)
                    {
                        case 0: value = 2; break;
                        default: value = 3; break;
                    }
                    break;
                case 1:
                    switch (direction)
                    {
                        case 0: value = 0; break;
                        default: value = 1; break;
                    }
                    break;
                case 2: value = 5; break;
                case 3: value = 4; break;
            }
            return value;
        }
    }
}
