/*
 * Shows an effect selector only while the current effect's group holds more than one effect. A
 * user pick marks the effect as chosen within its group, switches the program to that effect when
 * it differs, and always sends the full program. Updates set the selector to the program's effect
 * and recolor it from the program. RenderIcons either only recolors the selector or fully
 * re-renders its icons, depending on where it sits relative to the editor.
 */
using System.Diagnostics;
using Eltaza.Core;
using System.Linq;
using Selmerel.Core;
using Eltaza.EffectSets;

namespace JaldaLin
{
    public class EffectSelectorElement : EditorElement
    {
        private EffectSelectorView _selector;

        public EffectSelectorElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        { }

        protected override bool IsActive()
        {
            EffectGroup activeGroup = EffectsRepository.GetGroup(_editor.Program.EffectId);
            // With no group for the current effect, Debugger.Break pauses an attached debugger and
            // the element is treated as inactive.
            if (activeGroup == null)
            {
                Debugger.Break();
                return false;
            }
            return activeGroup.Effects.Count() > 1;
        }

        protected override void RenderControls()
        {
            base.RenderControls();

            _selector = new EffectSelectorView();
            _selector.Changed += SelectorChangedHandler;

            _editor.AddElementControls(_elementIndex, _selector);
        }

        private void SelectorChangedHandler()
        {
            // EffectNameElement reads this flag to show the effect's own name instead of the group
            // name.
            _editor.IsEffectInGroupSelectedByUser = true;

            // The program is changed only when the pick differs, but the full program is
            // transmitted either way.
            if (_editor.Program.EffectId != _selector.EffectId)
            {
                int effectId = _selector.EffectId;
                _editor.UpdateProgramEffect(effectId);
                UpdateProgram();
            }
            _editor.TransmitFullProgram();
        }

        protected override void UpdateControls()
        {
            base.UpdateControls();

            if (_selector == null)
            {
                return;
            }

            _selector.SetGroupAndEffect(_editor.Program.EffectId);
            UpdateColors();
        }

        public void RenderIcons()
        {
            if (_selector == null)
            {
                return;
            }

            EffectColors colors = EffectColors.FromProgramEditor(_editor.Program);

            var selectorCoords = UIUtils.GetLocationOnPage(_selector);
            // Worked case: a page Y of 500 and a height of 80 put the bottom at 580. Against an
            // AbsoluteY of 550 that only recolors; against 600 the icons are re-rendered.
            if (selectorCoords.Y + _selector.Height > _editor.AbsoluteY)
            {
                _selector.SetColors(colors);
            }
            else
            {
                _selector.RenderIcons(colors);
            }
        }

        private void UpdateColors()
        {
            EffectColors colors = EffectColors.FromProgramEditor(_editor.Program);
            _selector.SetColors(colors);
        }

        protected override void RemoveControls()
        {
            base.RemoveControls();
            // The handler is detached before the view is dropped, so the old view no longer drives
            // this element.
            _selector.Changed -= SelectorChangedHandler;
            _editor.RemoveElementControls(_selector);
            _selector = null;
        }
    }
}
