/*
 * Radio groups made of image buttons: ImageRadioGroup turns each data entry into a full-width
 * image button whose source is the entry's string, and LayerEdgeImageRadioGroup supplies one image
 * per LayerEdge value.
 */
using System.Collections.Generic;
using Selmerel.UI.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ImageRadioGroup<TKey> : BaseRadioGroupLayout<TKey, string, SelmerelImageButton>
    {
        protected override SelmerelImageButton GetButton(TKey key, string value)
        {
            return new SelmerelImageButton
            {
                Source = ResourceHelper.GetImageSource(value),
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
        }
    }

    public class LayerEdgeImageRadioGroup : ImageRadioGroup<LayerEdge>
    {
        public LayerEdgeImageRadioGroup() : base()
        {
            // Assigning Data makes the base layout rebuild its columns and buttons from this
            // dictionary.
            Data = new Dictionary<LayerEdge, string>
            {
                {LayerEdge.InOut, "layer_in_out.png"},
                {LayerEdge.EasyInOut, "layer_easy_in_out.png"},
                {LayerEdge.InEasyOut, "layer_in_easy_out.png" },
                {LayerEdge.EasyInEasyOut, "layer_easy_in_easy_out.png" }
            };
        }
    }
}
