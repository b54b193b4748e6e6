/*
 * Lets the user pick a layer effect from image buttons. The constructor sets the item width and
 * spacing, starts at LayerNone and fills Data with eleven pairs, each mapping an effect to an
 * image file. GetButton turns one such pair into a square button whose image is loaded from the
 * file name.
 */
using System.Collections.Generic;
using Xamarin.Forms;


namespace JaldaLin
{
    public class LayerEffectRadioGroup : BaseRadioGroupLayout<LayerFx, string, LayerEffectRadioButton>
    {
        public LayerEffectRadioGroup()
        {
            ItemWidth = SelmerelSizes.StandardHeight;
            ColumnSpacing = SelmerelSizes.Spacing;
            
            // LayerNone has no entry in Data below, so the starting value has no button of its
            // own.
            Value = LayerFx.LayerNone;
            Data = new Dictionary<LayerFx, string>
            {
                { LayerFx.LayerOneColorFade,      "layers_one_color_fade.png" },
                { LayerFx.LayerPoliceLights,      "layers_police_lights.png" },
                { LayerFx.LayerFluorescent,       "layers_fluorescent.png" },
                { LayerFx.LayerPaparazzi,         "layers_paparazzi.png" },
                { LayerFx.LayerWelding,           "layers_welding.png" },
                { LayerFx.LayerFire,              "layers_fire.png" },
                { LayerFx.LayerRandom,            "layers_random.png" },
                { LayerFx.LayerFireworks,         "layers_fireworks.png" },
                { LayerFx.LayerTV,                "layers_tv.png" },
                { LayerFx.LayerGradient,          "layers_gradient_n_icon.png" },
                { LayerFx.LayerZebra,             "layers_zebra.png" },
            };
        }
        
        /// <summary>
        /// Width and height both use StandardHeight, matching the ItemWidth set in the constructor,
        /// so each effect icon fills a square cell.
        /// </summary>
        protected override LayerEffectRadioButton GetButton(LayerFx key, string value)
        {
            return new LayerEffectRadioButton
            {
                Source = ResourceHelper.GetImageSource(value),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = SelmerelSizes.StandardHeight,
                WidthRequest = SelmerelSizes.StandardHeight,
            };
        }
    }
}
