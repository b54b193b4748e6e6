/*
 * Asks for free text in one entry whose Text can be preset and read back. When the text is
 * required, the OK button follows whether the text contains a non-whitespace character.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class TextEntryPopup : BaseEntryPopup
    {
        private readonly Entry _entry;

        public string Text
        {
            get => _entry.Text;
            set => _entry.Text = value;
        }

        public String Message
        {
            set => Description = value;
        }

        public TextEntryPopup(Boolean required = false, Boolean selectTextOnFocus = false) : base(true)
        {
            _entry = AddEntry(new SelmerelEntry { SelectAllOnFocus = selectTextOnFocus });

            if (required)
            {
                _entry.TextChanged += EntryTextChangedHandler;
            }
        }

        private void EntryTextChangedHandler(object sender, TextChangedEventArgs e)
        {
            // This is re-evaluated on every edit, so clearing the text or leaving only spaces
            // disables OK again.
            _confirm.IsEnabled = !String.IsNullOrWhiteSpace(e.NewTextValue);
        }
    }
}
