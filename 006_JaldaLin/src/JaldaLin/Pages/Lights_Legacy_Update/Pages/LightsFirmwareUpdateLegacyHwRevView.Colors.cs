using Xamarin.Forms;

namespace JaldaLin
{
    public partial class LightsFirmwareUpdateLegacyHwRevView
    {
        // the background kept while the view shows its pressed colour
        private Color _backgroundColor;
    }
}
