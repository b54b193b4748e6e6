/*
 * Asks for one Int64 between min and max, preset to the given value; max defaults to
 * Int64.MaxValue. Message sets the description text, and Result returns the entry's value.
 */
using System;

namespace JaldaLin
{
    public class LongValueEntryPopup : BaseEntryPopup
    {
        private readonly SelmerelLongEntry _entry;

        public Int64 Result => _entry.Value;
        
        public String Message
        {
            set => Description = value;
        }

        public LongValueEntryPopup(Int64? value, Int64 min = 0, Int64 max = Int64.MaxValue) : base(true)
        {
            _entry = AddEntry(new SelmerelLongEntry(min, max, min, value));
        }
    }
}
