using Xamarin.Forms;

namespace JaldaLin
{
    public static class StatusBox
    {
        public static View FilterSectionHeader(string text)
        {
            return new SelmerelLabel { Text = text, TextColor = SelmerelColors.WhiteTextColor };
        }
    }
}
