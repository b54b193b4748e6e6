using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Entry of a light's master PIN (digits); Value is the PIN, or null while the text is no number.
    /// </summary>
    public class MasterPinEntry : SelmerelEntry
    {
        public MasterPinEntry(string text = null)
        {
            Keyboard = Keyboard.Numeric;
            Text = text;
        }

        public int? Value => int.TryParse(Text, out var pin) ? pin : (int?)null;
    }
}
