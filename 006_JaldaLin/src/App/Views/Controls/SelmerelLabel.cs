/*
 * Label whose font size defaults to App.Sizes.Small.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelLabel : Label
    {
        public SelmerelLabel()
        {
            FontSize = App.Sizes.Small;
        }
    }
}
