using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Entry whose text is the input laid into a mask: each UnMaskedCharacter of the mask takes one input character,
    /// the free ones show InputPlaceholder, the other mask characters stay as they are (e.g. "**** ****" -> "1234 ....").
    /// </summary>
    public class MaskedSelmerelEntry : SelmerelEntry
    {
        private bool _formatting;

        public string Mask { get; set; }

        public char UnMaskedCharacter { get; set; } = '*';

        public char InputPlaceholder { get; set; } = '_';

        public int MaxInputLength { get; set; } = int.MaxValue;

        /// <summary>
        /// The characters put in, without the mask.
        /// </summary>
        public string InputValue { get; private set; } = string.Empty;

        public MaskedSelmerelEntry()
        {
            TextChanged += (sender, e) =>
            {
                if (!_formatting)
                {
                    SetInputValue(new string((e.NewTextValue ?? "").Where(c => c != InputPlaceholder && !IsMaskLiteral(c)).ToArray()));
                }
            };
        }

        public void SetInputValue(string value)
        {
            value = value ?? string.Empty;
            var free = Mask?.Count(c => c == UnMaskedCharacter) ?? value.Length;
            InputValue = value.Length > System.Math.Min(MaxInputLength, free) ? value.Substring(0, System.Math.Min(MaxInputLength, free)) : value;
            _formatting = true;
            Text = Format(InputValue);
            _formatting = false;
        }

        private bool IsMaskLiteral(char c) => Mask != null && c != UnMaskedCharacter && Mask.Contains(c);

        private string Format(string input)
        {
            if (Mask == null)
            {
                return input;
            }
            var text = new StringBuilder();
            var i = 0;
            foreach (var c in Mask)
            {
                text.Append(c != UnMaskedCharacter ? c : i < input.Length ? input[i++] : InputPlaceholder);
            }
            return text.ToString();
        }
    }
}
