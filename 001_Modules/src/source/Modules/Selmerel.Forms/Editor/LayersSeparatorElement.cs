/*
 * Separator row shown only while the edited program's EffectId is 999.
 */
namespace JaldaLin
{
    public class LayersSeparatorElement : SeparatorElement
    {
        public LayersSeparatorElement(string text, int elementIndex, IEditor editor) : base(text, elementIndex, editor)
        {
        }

        protected override bool IsActive()
        {
            return _editor.Program.EffectId == 999;
        }
    }
}
