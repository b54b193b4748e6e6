/*
 * Sets up a DoubleLabel for layer editor rows: title, optional detail, vertically centred text and
 * the standard row height.
 */
using Selmerel.UI.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LayerDoubleLabel : DoubleLabel
    {
        public LayerDoubleLabel(string title, string details = null)
        {
            Title = title;
            Detail = details;
            VerticalTextAlignment = TextAlignment.Center;
            VerticalOptions = LayoutOptions.FillAndExpand;
            HeightRequest = SelmerelSizes.StandardHeight;
        }
    }
}
