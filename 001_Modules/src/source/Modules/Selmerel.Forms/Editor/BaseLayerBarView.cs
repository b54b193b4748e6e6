/*
 * Base view for one layer's bar. It keeps the owning LayerElement and routes a changed LayerParam
 * to one of five empty virtual refresh hooks that subclasses override. UpdateViewFromLayer runs
 * every hook for a full refresh, while OnLayerChanged runs only the hook that matches the changed
 * parameter. Subclasses raise Clicked and check IsTouchEnabled themselves.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class BaseLayerBarView : ContentView
    {
        protected LayerElement _layerElement;

        public Action Clicked { get; set; }
        /// <summary>
        /// LayerBarView checks this before acting on touches or clicks.
        /// </summary>
        public bool IsTouchEnabled { get; set; } = true;

        public BaseLayerBarView(LayerElement layerElement)
        {
            _layerElement = layerElement;
        }

        /// <summary>
        /// Runs the positioning hooks (start, then length) before the hooks that only redraw.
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
            // Fx and FxSound share the effect hook, and C1 to C9 all share the colour hook; any
            // other LayerParam value changes nothing.
            switch (layerParam)
            {
                case LayerParam.Fx:
                case LayerParam.FxSound:
                    UpdateLayerEffect();
                    break;
                case LayerParam.Start:
                    UpdateStart();
                    break;
                case LayerParam.Length:
                    UpdateLength();
                    break;
                case LayerParam.C1:
                case LayerParam.C2:
                case LayerParam.C3:
                case LayerParam.C4:
                case LayerParam.C5:
                case LayerParam.C6:
                case LayerParam.C7:
                case LayerParam.C8:
                case LayerParam.C9:
                    UpdateColorsFromLayer();
                    break;
                case LayerParam.Brightness:
                    UpdateBrightness();
                    break;
            }
        }

        protected virtual void UpdateBrightness()
        {
        }

        protected virtual void UpdateLayerEffect()
        {
        }

        protected virtual void UpdateStart()
        {
        }

        protected virtual void UpdateLength()
        {
        }

        protected virtual void UpdateColorsFromLayer()
        {
        }
    }
}
