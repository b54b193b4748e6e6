/*
 * Asks for a percentage between 0 and max, shown with one decimal place and followed by a % label.
 */
using System;

namespace JaldaLin
{
    public class PercentageFractionalValueEntryPopup : BaseEntryPopup
    {
        private class Entry : SelmerelDoubleEntry
        {
            public Entry(Double max, double value) : base(0, max, max, value)
            { }

            /// <summary>
            /// The F1 format shows one decimal, so 12.36 is displayed as 12.4.
            /// </summary>
            protected override string FormatValue(Double value)
            {
                return value.ToString("F1");
            }
        }

        private readonly Entry _entry;

        public Double PopupValue => _entry.Value;

        public PercentageFractionalValueEntryPopup(Double value, Double max = 100) : base(true)
        {
            _entry = AddEntry(new Entry(max, value));
            AddLabel("%");
        }
    }
}
