/*
 * Separator heading active under the same EffectId 999 test as BaseLayerElement, but without its
 * null checks.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class LayersSeparatorElement : SeparatorElement
    {
        public LayersSeparatorElement(string title, int elementIndex, IEditor editor) : base(title, elementIndex, editor)
        {
        }

        protected override bool IsActive() 
        {
            return ctj.Program.EffectId == 999;
        }
    }
}
