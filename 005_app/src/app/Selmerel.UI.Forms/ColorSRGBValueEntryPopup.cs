/*
 * Collects three byte values through identical integer entries placed after the labels R, G and B.
 * The R, G and B properties expose them as Byte.
 */
using System;

namespace JaldaLin
{
    public class ColorSRGBValueEntryPopup : BaseEntryPopup
    {
        private class ByteEntry : SelmerelIntegerEntry
        {
            public ByteEntry() : base(0, 0xff, 0xff, 0xff)
            { }

            /// <summary>
            /// Hides the base nullable Value with a Byte. The cast fits because the entry is
            /// constructed with 0 and 0xff as its first two arguments, and an empty entry makes
            /// .Value throw InvalidOperationException. Code holding a SelmerelIntegerEntry
            /// reference still reads the base property.
            /// </summary>
            public new Byte Value => (byte) base.Value.Value;
        }

        private readonly ByteEntry _rEntry;
        private readonly ByteEntry _gEntry;
        private readonly ByteEntry _bEntry;

        public Byte R => _rEntry.Value;
        public Byte G => _gEntry.Value;
        public Byte B => _bEntry.Value;

        public ColorSRGBValueEntryPopup() : base(true)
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
    }
}
