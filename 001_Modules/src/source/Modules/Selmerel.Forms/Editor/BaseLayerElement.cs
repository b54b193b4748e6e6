/*
 * Abstract base for layer rows: active only when the program's EffectId is 999, and a null editor
 * or program counts as inactive.
 */
using Xamarin.Forms;
using Selmerel.UI.Forms;

namespace JaldaLin
{
    public abstract class BaseLayerElement : EditorElement
    {
        public readonly IEditor Editor;

        protected BaseLayerElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        {
            Editor = editor;
        }

        protected override bool IsActive()
        {
            return _editor?.Program?.EffectId == 999;
        }
    }
}
