/*
 * Wraps a SkiaEffectIcon in a Grid and forwards the effect properties to it. A tap anywhere on the
 * grid becomes a Clicked event that carries this view.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace JaldaLin
{
    public class EffectIconView : Grid
    {
        public event Action<EffectIconView> Clicked;

        private readonly SkiaEffectIcon _effectIcon;

        /// <summary>
        /// This and several other properties are write-only pass-throughs, and the view keeps no
        /// value of its own.
        /// </summary>
        public EffectColors EColors
        {
            set => _effectIcon.EColors = value;
        }

        public int EffectId
        {
            get => _effectIcon.EffectId;
            set => _effectIcon.EffectId = value;
        }

        public List<int> Layers
        {
            get => _effectIcon.Layers;
            set => _effectIcon.Layers = value;
        }

        public bool IsSelected
        {
            set => _effectIcon.IsSelected = value;
        }


        public float BorderSize
        {
            set => _effectIcon.BorderSize = value;
        }

        public Color DefaultColor
        {
            set => _effectIcon.DefaultColor = value;
        }

        public EffectIconView(int effectId)
        {
            _effectIcon = new SkiaEffectIcon
            {
            };

            // Any object initializer the caller uses overrides these defaults, since it runs after
            // the constructor.
            BorderSize = App.Sizes.EffectRendererBorder;
            EffectId = effectId;
            _effectIcon.IsIconStretched = true;

            // The command parameter is ignored, and the tap just raises Clicked with this view.
            var gestureRecongnizer = new TapGestureRecognizer()
            {
                Command = new Command(TapHandler)
            };
            GestureRecognizers.Add(gestureRecongnizer);
            Children.Add(_effectIcon);
        }

        private void TapHandler(object obj)
        {
            Clicked?.Invoke(this);
        }
    }
}
