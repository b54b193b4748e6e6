using System;
using System.Globalization;

namespace JaldaLin
{
    public class SelmerelIntegerEntry : SelmerelNumericEntry<int>
    {
        public SelmerelIntegerEntry(int min, int max, int increment = 0, int? value = null) : base(min, max, increment, value)
        {
        }

        public int? Value
        {
            get => NumericValue;
            set => NumericValue = value;
        }

        protected override bool TryParse(String text, out int value)
        {
            return Int32.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }
    }
}
