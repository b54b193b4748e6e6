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
        /// Ends the editing: the entry loses the focus (Unfocused is raised).
        /// </summary>
        public void EndEditing()
        {
            Unfocus();
        }
    }
}
