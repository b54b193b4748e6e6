/*
 * Edits a percentage with one decimal place, between 0 and the given max, followed by a percent
 * sign.
 */
namespace JaldaLin
{
    public class PercentageFractionalValueEntryPopup : BaseEntryPopup
    {
        private readonly Entry _entry;

        public double PopupValue => _entry.Value;

        public PercentageFractionalValueEntryPopup(double value, double max = 100.0)
        {
            _entry = AddEntry(new Entry(max, value));
            AddLabel("%");
        }
        
        private class Entry : SelmerelDoubleEntry
        {
            public Entry(double max, double value): base(0, max, max, value)
            {
            }

            protected override string FormatValue(double value)
            {
                // With no culture given, ToString("F1") uses the current one, so 12.34 shows as
                // 12.3 or 12,3.
                return value.ToString("F1");
            }
        }
    }
}
