/*
 * Edits a whole percentage from 0 to 100 in one integer entry seeded with popupValue, followed by
 * a percent sign.
 */
namespace JaldaLin
{
    public class PercentageValueEntryPopup : BaseEntryPopup
    {
        private readonly SelmerelIntegerEntry _entry;

        public int PopupValue => _entry.Value;

        public PercentageValueEntryPopup(int popupValue)
        {
            _entry = AddEntry(new SelmerelIntegerEntry(0, 100, 0, popupValue));
            AddLabel("%");
        }
    }
}
