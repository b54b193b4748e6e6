/*
 * A label preset with white text and the smaller Micro font size.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelMicroLabel : Label
    {
        public SelmerelMicroLabel()
        {
            TextColor = SelmerelColors.WhiteTextColor;
            FontSize = SelmerelSizes.Micro;
        }
    }
}
