/*
 * Separator heading that reports active only when the current program's effect, looked up by
 * EffectId, has ChaserEnabled set.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public class ChaserSeparatorElement : SeparatorElement
    {
        public ChaserSeparatorElement(string title, int elementIndex, IEditor editor) : base(title, elementIndex, editor)
        {
        }

        protected override bool IsActive()
        {
            return (EffectsRepository.GetEffect(ctj.Program.EffectId)).ChaserEnabled;
        }
    }
}
