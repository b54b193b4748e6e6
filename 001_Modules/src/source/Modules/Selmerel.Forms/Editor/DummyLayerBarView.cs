/*
 * Placeholder layer bar that shows only a coral BoxView filling the width; it overrides no refresh
 * hooks, so layer changes never alter it.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class DummyLayerBarView : BaseLayerBarView
    {
        public DummyLayerBarView(LayerElement layerElement) : base(layerElement)
        {
            Content = new BoxView
            {
                BackgroundColor = Colors.Coral,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
        }
    }
}
