using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelEntry : Entry
    {
        public bool SelectAllOnFocus { get; set; }
        public bool IsBorderVisible { get; set; } = true;

        public SelmerelEntry()
        {
            TextColor = SelmerelColors.WhiteTextColor;
            FontSize = SelmerelSizes.Small;
        }

        /// <summary>
        /// Selects the whole text, so that typing replaces it.
        /// </summary>
        public void SelectAll()
        {
            this.CursorPosition = 0;
            this.SelectionLength = Text?.Length ?? 0;
        }

        /// <summary>
        /// Ends the editing: the entry loses the focus (Unfocused is raised).
        /// </summary>
        public void EndEditing()
        {
            Unfocus();
        }
    }
}
