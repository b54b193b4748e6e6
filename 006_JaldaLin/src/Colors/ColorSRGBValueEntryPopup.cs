/*
 * Asks for red, green and blue components in three integer entries and returns each one as a byte.
 * A nested entry subclass fixes the bounds of each entry and narrows its value.
 */
using JaldaLin.Strings;

namespace JaldaLin
{
    public class ColorSRGBValueEntryPopup : BaseEntryPopup
    {
        private readonly ByteEntry _rEntry;
        private readonly ByteEntry _gEntry;
        private readonly ByteEntry _bEntry;

        public byte R => _rEntry.Value;
        public byte G => _gEntry.Value;
        public byte B => _bEntry.Value;


        public ColorSRGBValueEntryPopup()
        {
            Title = Localization.Current.color_srgb;
            Description = Localization.Current.color_srgb_popup_message;

            AddLabel("R");
            _rEntry = AddEntry(new ByteEntry());
            AddLabel("G");
            _gEntry = AddEntry(new ByteEntry());
            AddLabel("B");
            _bEntry = AddEntry(new ByteEntry());
        }

        private class ByteEntry: SelmerelIntegerEntry
        {
            /// <summary>
            /// 0 and 255 go where the other popups pass their min and max, and 255 fills both
            /// remaining slots.
            /// </summary>
            public ByteEntry(): base(0, 255, 255, 255)
            {
            }

            /// <summary>
            /// Hides the int Value behind a byte view; the cast keeps only the low 8 bits, so it is
            /// exact only while the value stays within 0 to 255.
            /// </summary>
            public new byte Value => (byte)base.Value;
        }
    }
}
