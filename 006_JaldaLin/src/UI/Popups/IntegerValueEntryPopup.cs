/*
 * Wraps one integer entry with caller bounds that default to 0 to 100. min is passed again next to
 * the optional starting value, and Message writes the description.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class IntegerValueEntryPopup : BaseEntryPopup
    {
        private readonly SelmerelIntegerEntry _entry;

        public int Result => _entry.Value;

        public string Message { set { Description = value; } }

        public IntegerValueEntryPopup(int? value, int min = 0, int max = 100)
        {
            _entry = AddEntry(new SelmerelIntegerEntry(min, max, min, value));
        }
    }
}
