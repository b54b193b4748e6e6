/*
 * Base view for a layer's bar that routes layer changes to five empty virtual update hooks, which
 * subclasses override to redraw. UpdateViewFromLayer refreshes everything at once, while
 * OnLayerChanged refreshes only the hook tied to the changed parameter.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BaseLayerBarView : ContentView
    {
        public Action Clicked { get; set; }
        /// <summary>
        /// Kept for subclasses; this class only stores it.
        /// </summary>
        protected LayerElement _layerElement;

        public bool IsTouchEnabled { get; set; } = true;
        
        public BaseLayerBarView(LayerElement layerElement)
        {
            _layerElement = layerElement;
        }

        #region Public methods

        /// <summary>
        /// Runs all five hooks in a fixed order: start, length, effect, colors, brightness.
        /// </summary>
        public void UpdateViewFromLayer()
        {
            UpdateStart();
            UpdateLength();
            UpdateLayerEffect();
            UpdateColorsFromLayer();            
            UpdateBrightness();
        }

        public void OnLayerChanged(LayerParam layerParam)
        {
            // Strobe, the min and max colors and the speeds all go to the single colors hook;
            // chaser parameters, and any value with no case, change nothing.
            switch (layerParam)
            {
                case LayerParam.EffectId:
                case LayerParam.ReverseEffect:
                    UpdateLayerEffect();
                    break;

                case LayerParam.Start:
                    UpdateStart();
                    break;

                case LayerParam.Length:
                    UpdateLength();
                    break;

                case LayerParam.Strobe:
                case LayerParam.MinColor0:
                case LayerParam.MinColor1:
                case LayerParam.MinColor2:
                case LayerParam.MaxColor0:
                case LayerParam.MaxColor1:
                case LayerParam.MaxColor2:
                case LayerParam.MinSpeed:
                case LayerParam.MaxSpeed:
                    UpdateColorsFromLayer();
                    break;

                case LayerParam.ChaserSpeed:
                case LayerParam.ChaserColor:
                case LayerParam.ChaserLength:
                case LayerParam.ChaserDirection:
                case LayerParam.ChaserAutoUpdate:
                    break;

                case LayerParam.Brightness:
                    UpdateBrightness();
                    break;
            }            
        }

        #endregion

        #region Protected virtual methods

        /// <summary>
        /// Each hook is a no-op here, so a subclass that overrides none of them, such as
        /// DummyLayerBarView, ignores all layer updates.
        /// </summary>
        protected virtual void UpdateBrightness() { }

        protected virtual void UpdateLayerEffect() { }

        protected virtual void UpdateStart() { }

        protected virtual void UpdateLength() { }

        protected virtual void UpdateColorsFromLayer() { }

        #endregion
    }
}
