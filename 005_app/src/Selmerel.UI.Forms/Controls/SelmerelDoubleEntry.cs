using System;
using System.Globalization;

namespace JaldaLin
{
    public class SelmerelDoubleEntry : SelmerelNumericEntry<double>
    {
        public SelmerelDoubleEntry(double min, double max, double increment = 0, double? value = null) : base(min, max, increment, value)
        {
        }

        // the callers read a double (an empty entry reads 0)
        public new double Value
        {
            get => base.Value ?? 0;
            set => base.Value = value;
        }

        protected override bool TryParse(String text, out double value)
        {
            return Double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
