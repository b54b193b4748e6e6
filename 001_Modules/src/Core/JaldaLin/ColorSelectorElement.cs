/*
 * Shows a color selector view in the editor while the color holder reports a selected color, and
 * removes it otherwise, following the render, update and remove cycle of EditorElement. On render
 * the view is built from the holder, the editor and the indexed color list, then sized from the
 * ColorSelectorHeight callback. Each update refreshes the view to the holder's current color.
 * Removal re-enables editor scrolling and, unless ScrollToStartOnRemoved is false, scrolls back to
 * the start.
 */
using System;
using Eltaza.EffectSets;

namespace JaldaLin
{
    public class ColorSelectorElement : EditorElement
    {
        private readonly IColorHolder _colorHolder;
        private ColorSelectorView _colorSelector;

        public double Spacing { get; set; }
        /// <summary>
        /// UpdateHeight invokes this callback directly, so it must be assigned before the element
        /// is first rendered.
        /// </summary>
        public Func<double> ColorSelectorHeight { get; set; }
        public bool ScrollToStartOnRemoved { get; set; } = true;

        public ColorSelectorElement(int elementIndex, IEditor editor, IColorHolder colorHolder) : base(elementIndex, editor)
        {
            _colorHolder = colorHolder;
        }

        protected override bool IsActive()
        {
            return _colorHolder.SelectedColor != null;
        }

        protected override void RenderControls()
        {
            base.RenderControls();

            _colorSelector = new ColorSelectorView(this, _colorHolder, _editor, DataService.Instance.IndexedColors);
            UpdateHeight();

            _editor.AddElementControls(_elementIndex, Spacing, _colorSelector);
        }

        protected override void RemoveControls()
        {
            base.RemoveControls();
            _colorSelector.WillDisappear();
            _editor.RemoveElementControls(_colorSelector);
            _colorSelector = null;
            _editor.SetScrollable(true);
            if (ScrollToStartOnRemoved)
            {
                // A null target is what this element passes to request the scroll back to the
                // start.
                _editor.ScrollToControl(null, false);
            }
        }

        protected override void UpdateControls()
        {
            _colorSelector?.UpdateCurrentColor();
        }

        public void EndEditing()
        {
            _colorSelector?.EndEditing();
        }

        public void UpdateHeight()
        {
            // Spacing is taken off the callback's height, so a callback result of 630 with Spacing
            // 10 gives a HeightRequest of 620. This needs _colorSelector to exist, so call it only
            // while rendered.
            var newHeight = ColorSelectorHeight();

            _colorSelector.HeightRequest = newHeight - Spacing;
        }
    }
}
