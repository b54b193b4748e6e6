using Xamarin.Forms;

namespace JaldaLin
{
    public partial class PeripheralBluetoothView
    {
        // the two colours the view blinks between while active
        private Color ActiveColor { get; set; }
        private Color InactiveColor { get; set; }
        private Color _currentColor;
    }
}
