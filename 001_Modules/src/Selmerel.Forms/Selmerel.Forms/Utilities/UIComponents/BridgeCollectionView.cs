/*
 * Vertical stack with spacing 6 that shows each bound item as a BridgeView through BindableLayout.
 */
using Selmerel.Core;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BridgeCollectionView : StackLayout
    {
        public BridgeCollectionView()
        {
            Spacing = 6;
            BindableLayout.SetItemTemplate(this, new DataTemplate(typeof(BridgeView)));
        }
    }
}
