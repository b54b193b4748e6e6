/*
 * Separator row shown only when the effect that EffectsRepository returns for the program's
 * EffectId has ChaserEnabled set.
 */
using Selmerel.Core;

namespace JaldaLin
{
    public class ChaserSeparatorElement : SeparatorElement
    {
        public ChaserSeparatorElement(string text, int elementIndex, IEditor editor) : base(text, elementIndex, editor)
        {
        }

        protected override bool IsActive()
        {
            return EffectsRepository.GetEffect(_editor.Program.EffectId).ChaserEnabled;
        }
    }
}
