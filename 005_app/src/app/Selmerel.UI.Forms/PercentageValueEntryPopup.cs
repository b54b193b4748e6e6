/*
 * Asks for a whole percentage from 0 to 100 with a % label to its right. PopupValue throws
 * InvalidOperationException if the entry is empty.
 */
using System;

namespace JaldaLin
{
    public class PercentageValueEntryPopup : BaseEntryPopup
    {
        private readonly SelmerelIntegerEntry _entry;

        public Int32 PopupValue => _entry.Value.Value;

        public PercentageValueEntryPopup(Int32 popupValue) : base(true)
        {
            _entry = AddEntry(new SelmerelIntegerEntry(0, 100, 0, popupValue));
            AddLabel("%");
        }
    }
}
