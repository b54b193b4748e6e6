using System;
using System.Globalization;

namespace JaldaLin
{
    public class SelmerelLongEntry : SelmerelNumericEntry<long>
    {
        public SelmerelLongEntry(long min, long max, long increment = 0, long? value = null) : base(min, max, increment, value)
        {
        }

        public long Value
        {
            get => NumericValue.GetValueOrDefault();
            set => NumericValue = value;
        }

        protected override bool TryParse(String text, out long value)
        {
            return Int64.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }
    }
}
