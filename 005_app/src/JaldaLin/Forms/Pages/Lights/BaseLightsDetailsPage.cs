/*
 * Abstract page base that adds nothing beyond implementing INavigationOnlineRequiredElement.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public abstract class BaseLightsDetailsPage : SelmerelPage, INavigationOnlineRequiredElement
    {
        protected BaseLightsDetailsPage()
        {
        }
    }
}
