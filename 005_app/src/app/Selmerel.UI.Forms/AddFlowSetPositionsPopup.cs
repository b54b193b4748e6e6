/*
 * Shows a titled popup with one integer entry bounded by the given maximum and hands back the
 * confirmed number through Value.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class AddFlowSetPositionsPopup : BaseEntryPopup
    {
        private readonly SelmerelIntegerEntry _entry;

        /// <summary>
        /// Reads the entry's nullable value directly, so this throws InvalidOperationException if
        /// the entry holds no value.
        /// </summary>
        public Int32 Value => _entry.Value.Value;

        public AddFlowSetPositionsPopup(Int32 max) : base(true)
        {
            Title = Localization.Current.targets_edit_flow_set_add_positions_headline;

            _entry = AddEntry(new SelmerelIntegerEntry(0, max, 1, 1));
        }
    }
}
