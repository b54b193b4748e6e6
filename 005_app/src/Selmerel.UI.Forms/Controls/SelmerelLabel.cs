/*
 * A label preset with the app's white text color and Small font size.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelLabel : Label
    {
        public SelmerelLabel()
        {
            TextColor = SelmerelColors.WhiteTextColor;
            FontSize = SelmerelSizes.Small;
        }
    }
}
