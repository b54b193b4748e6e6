/*
 * A switch preset with a gray on-color, a white thumb and vertical centering.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelSwitch : Switch
    {
        public SelmerelSwitch()
        {
            OnColor = SelmerelColors.GrayColor;
            VerticalOptions = LayoutOptions.Center;
            ThumbColor = SelmerelColors.White;
        }
    }
}
