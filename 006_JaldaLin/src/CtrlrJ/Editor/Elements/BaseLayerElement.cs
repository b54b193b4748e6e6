/*
 * Base for the elements that make up one layer, keeping the editor in a public field.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    ///  GROUP OF ELEMENTS THAT REPRESENT ONE LAYER
    /// </summary>
    public abstract class BaseLayerElement : EditorElement 
    {
        public readonly IEditor Editor;

        protected BaseLayerElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        {
            Editor = editor;
        }

        protected override bool IsActive()
        {
            // Null-conditional reads make a missing ctj or Program yield false rather than throw.
            return ctj?.Program?.EffectId == 999;
        }
    }
}
