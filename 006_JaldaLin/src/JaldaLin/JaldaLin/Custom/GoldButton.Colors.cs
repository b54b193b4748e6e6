using Xamarin.Forms;

namespace JaldaLin
{
    public abstract partial class GoldButton
    {
        // the background kept while the button shows its pressed colour
        private Color _backgroundColor;
    }
}
