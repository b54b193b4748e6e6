/*
 * Asks how many flow set positions to add in one integer entry, with 0 and the caller's max in the
 * bound slots and 1 in the others.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class AddFlowSetPositionsPopup : BaseEntryPopup
    {
        private readonly SelmerelIntegerEntry _entry;

        public int Value => _entry.Value;

        public AddFlowSetPositionsPopup(int max)
        {
            Title = Localization.Current.targets_edit_flow_set_add_positions_headline;

            _entry = AddEntry(new SelmerelIntegerEntry(0, max, 1, 1));
        }
    }
}
