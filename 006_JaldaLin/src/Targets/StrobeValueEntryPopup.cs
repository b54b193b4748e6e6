/*
 * Edits a strobe frequency in one double entry followed by a hertz label; min fills the third slot
 * and the current value the fourth.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class StrobeValueEntryPopup : BaseEntryPopup
    {
        private readonly SelmerelDoubleEntry _entry;

        public double PopupValue => _entry.Value;


        public StrobeValueEntryPopup(double popupValue, double min, double max)
        {
            _entry = AddEntry(new SelmerelDoubleEntry(min, max, min, popupValue));
            AddLabel(Localization.Current.general_hz);
        }
    }
}
