/*
 * Asks for two fractional values in two double entries labelled X and Y, both constructed with 0
 * and 1 as their first two arguments. XValue and YValue narrow the entered doubles to float.
 */
namespace JaldaLin
{
    public class ColorCieEntryPopup : BaseEntryPopup
    {
        private readonly SelmerelDoubleEntry _xEntry;
        private readonly SelmerelDoubleEntry _yEntry;

        public float XValue => (float) _xEntry.Value;
        public float YValue => (float) _yEntry.Value;

        public ColorCieEntryPopup() : base(true)
        {
            Title = Localization.Current.color_cie;
            Description = Localization.Current.color_cie_popup_message;

            AddLabel("X");
            _xEntry = AddEntry(new SelmerelDoubleEntry(0, 1, 0, 0));
            AddLabel("Y");
            _yEntry = AddEntry(new SelmerelDoubleEntry(0, 1, 1, 1));
        }
    }
}
