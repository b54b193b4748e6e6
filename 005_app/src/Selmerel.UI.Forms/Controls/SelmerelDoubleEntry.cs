using System;
using System.Globalization;

namespace JaldaLin
{
    public class SelmerelDoubleEntry : SelmerelNumericEntry<double>
    {
        public SelmerelDoubleEntry(double min, double max, double increment = 0, double? value = null) : base(min, max, increment, value)
        {
        }

        public double Value
        {
            get => NumericValue.GetValueOrDefault();
            set => NumericValue = value;
        }

        protected override bool TryParse(String text, out double value)
        {
            return Double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
