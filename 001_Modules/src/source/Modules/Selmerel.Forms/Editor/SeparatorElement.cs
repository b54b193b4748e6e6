/*
 * Editor row that shows one SeparatorView with fixed text; the view is built fresh on each render
 * and dropped on removal. The constructor is protected, so instances come from subclasses, which
 * set when the row is active.
 */
namespace JaldaLin
{
    public class SeparatorElement : EditorElement
    {
        readonly string _text;
        SeparatorView _view;

        protected SeparatorElement(string text, int elementIndex, IEditor editor) : base(elementIndex, editor)
        {
            _text = text;
        }

        protected override void RenderControls()
        {
            _view = new SeparatorView(_text);
            _editor.AddElementControls(_elementIndex, 0, _view);
            base.RenderControls();
        }

        protected override void RemoveControls()
        {
            _editor.RemoveElementControls(_view);
            _view = null;
            base.RemoveControls();
        }
    }
}
