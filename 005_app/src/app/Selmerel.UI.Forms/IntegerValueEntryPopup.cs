/*
 * Asks for one integer between min and max, preset to the given value, with an optional message
 * set through the write-only Message property.
 */
using System;

namespace JaldaLin
{
    public class IntegerValueEntryPopup : BaseEntryPopup
    {
        private readonly SelmerelIntegerEntry _entry;

        /// <summary>
        /// Throws InvalidOperationException if the entry holds no value.
        /// </summary>
        public Int32 Result => _entry.Value.Value;

        public String Message
        {
            set => Description = value;
        }

        public IntegerValueEntryPopup(Int32? value, Int32 min = 0, Int32 max = 100) : base(true)
        {
            _entry = AddEntry(new SelmerelIntegerEntry(min, max, min, value));
        }
    }
}
