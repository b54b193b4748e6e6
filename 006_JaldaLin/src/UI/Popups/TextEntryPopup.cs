/*
 * Asks for free text in one entry; when required is set, OK is disabled whenever the text is empty
 * or only whitespace.
 */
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

        public TextEntryPopup(bool required = false)
        {
            _entry = AddEntry(new SelmerelEntry());

            if (required)
            {
                // The check runs only on TextChanged, so OK stays enabled until the first edit;
                // setting Text also raises the event.
                _entry.TextChanged += EntryTextChangedHandler;
            }
        }

        private void EntryTextChangedHandler(object sender, TextChangedEventArgs e)
        {
            _confirm.IsEnabled = !string.IsNullOrWhiteSpace(e.NewTextValue);
        }
    }
}
