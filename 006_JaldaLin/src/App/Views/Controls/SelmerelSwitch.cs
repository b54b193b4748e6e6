/*
 * Switch that uses the app's gray as its on color and is vertically centered.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelSwitch : Switch
    {
        public SelmerelSwitch()
        {
            OnColor = App.Colors.GrayColor;
            VerticalOptions = LayoutOptions.Center;
        }
    }
}
