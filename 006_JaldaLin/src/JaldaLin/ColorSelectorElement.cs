/*
 * Shows a colour selector control in the editor while its IColorHolder has a selected colour, and
 * removes it when that selection ends. EditorElement.OnProgramUpdated drives rendering and
 * removal. The element sizes its editor row from the ColorSelectorHeight delegate, which must be
 * set before the first render. SupressScrollingOnce is a one-shot flag consumed by the next
 * render.
 */
using System;
using Xamarin.Forms;
using ColorSelectorView = JaldaLin.Ext.Color.ColorSelectorView;

namespace JaldaLin
{
    public class ColorSelectorElement : EditorElement
    {
        public double Spacing { get; set; }
        public Func<double> ColorSelectorHeight { get; set; }
        public bool ScrollToStartOnRemoved { get; set; } = true;

        private readonly IColorHolder _colorHolder;
        
        private ColorSelectorView _colorSelector;

        /// <summary>
        /// Read only when the view is created and cleared right after, so it affects a single
        /// render.
        /// </summary>
        public bool SupressScrollingOnce;

        public ColorSelectorElement(int elementIndex, IEditor editor, IColorHolder colorHolder)
            : base(elementIndex, editor)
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
            _colorSelector = new ColorSelectorView(this, _colorHolder, _editor, DataService.Instance.IndexedColors,
                SupressScrollingOnce);
            UpdateHeight();

            SupressScrollingOnce = false;
            _editor.AddElementControls(_elementIndex, Spacing, _colorSelector);
        }

        protected override void RemoveControls()
        {
            base.RemoveControls();
            _colorSelector.WillDisappear();
            _editor.RemoveElementControls(_colorSelector);
            _colorSelector = null;
            // Removal returns the editor to its first row unless turned off, and always re-enables
            // scrolling.
            if (ScrollToStartOnRemoved)
                _editor.ScrollToControl(0);
            _editor.ScrollEnabled = true;
        }

        protected override void UpdateControls()
        {
            _colorSelector?.UpdateCurrentColor();
        }

        public void EndEditing()
        {
            _colorSelector?.EndEditing();
        }

        /// <summary>
        /// Gives the editor row the full delegate height and the view that height minus Spacing;
        /// for example, 300 with a Spacing of 10 gives a view of 290. It needs a rendered view.
        /// </summary>
        public void UpdateHeight()
        {
            var height = ColorSelectorHeight();
            _editor.UpdateHeight(ElementIndex, height);
            _colorSelector.HeightRequest = height - Spacing;
        }
    }
}
