/*
 * Same shape as the integer popup for 64-bit values: one long entry, bounds defaulting to 0
 * through long.MaxValue, a nullable starting value and a write-only Message.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class LongValueEntryPopup : BaseEntryPopup
    {
        private readonly SelmerelLongEntry _entry;

        public long Result => _entry.Value;

        public string Message { set { Description = value; } }

        public LongValueEntryPopup(long? value, long min = 0, long max = long.MaxValue)
        {
            _entry = AddEntry(new SelmerelLongEntry(min, max, min, value));
        }
    }
}
