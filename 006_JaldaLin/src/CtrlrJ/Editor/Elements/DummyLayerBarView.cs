/*
 * Placeholder bar that fills its width with a coral BoxView and overrides none of the update
 * hooks, so layer changes leave it unchanged.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class DummyLayerBarView : BaseLayerBarView
    {
        public DummyLayerBarView(LayerElement layerElement) : base(layerElement)
        {
            var boxView = new BoxView()
            {
                BackgroundColor = Color.Coral,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
            };

            this.Content = boxView;
        }
    }
}
