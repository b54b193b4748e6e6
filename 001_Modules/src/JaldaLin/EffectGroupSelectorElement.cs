/*
 * Shows the effect group picker on every program. It handles the user's group choice and keeps the
 * picker in step with the program's current group. A new group switches the program to the group's
 * effect id, clears the flag for effects picked within a group, and sends the full program after a
 * 300 ms delay. For group id 999, a layer is added first when the program has none. Each step
 * appends a marker to a StringBuilder, so a caught exception is reported together with the last
 * step reached.
 */
using System.Threading.Tasks;
using Eltaza.Core;
using System.Linq;
using Selmerel.Core;
using Eltaza.EffectSets;
using System.Text;

namespace JaldaLin
{
    public class EffectGroupSelectorElement : EditorElement
    {
        private EffectGroupSelectorView _selector;

        public bool IsVisible
        {
            set
            {
                // Visibility can be set only while rendered; before that it is ignored.
                if (_selector == null)
                {
                    return;
                }
                _selector.IsVisible = value;
            }
        }

        public EffectGroupSelectorElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        { }

        protected override bool IsActive()
        {
            return true;
        }

        protected override void RenderControls()
        {
            base.RenderControls();

            _selector = new EffectGroupSelectorView(_editor);
            _selector.Changed += SelectorChangedHandler;

            _editor.AddElementControls(_elementIndex, SelmerelSizes.StandardSpacing, _selector);

            _selector.UpdateLayerIcon();
        }

        /// <summary>
        /// The handler is async void, so the surrounding catch is the only place its exceptions are
        /// handled.
        /// </summary>
        private async void SelectorChangedHandler()
        {
            var method = new StringBuilder();

            try
            {
                method.Append("e1");
                IProgram program = _editor.Program;
                method.Append("e2");
                if (program == null)
                {
                    return;
                }

                method.Append("q1");
                EffectGroup prevGroup = EffectsRepository.GetGroup(program.EffectId);
                method.Append("q2");
                // A program effect without a group gives -1, which never equals a group's id and
                // so always counts as a change.
                int prevId = prevGroup == null ? -1 : prevGroup.EffectId;
                method.Append("q3");
                EffectGroup nextGroup = EffectsRepository.GetGroup(_selector.GroupEffectId);
                method.Append("q4");


                if (prevId != nextGroup.EffectId)
                {
                    method.Append("q5");
                    if (nextGroup.EffectId == 999)
                    {
                        method.Append("q6");
                        if (program.Layers.Count == 0)
                        {
                            method.Append("q7");
                            // If no layer can be added, OnProgramUpdated sets the selector back to
                            // the program's current group and the switch is abandoned.
                            bool layerAdded = _editor.AddLayer(false);
                            method.Append("q8");
                            if (!layerAdded)
                            {
                                method.Append("q9");
                                OnProgramUpdated();
                                method.Append("w1");
                                return;
                            }
                            method.Append("w2");
                        }
                        method.Append("w3");
                    }

                    method.Append("w4");
                    // Cleared so that EffectNameElement shows the group name rather than an effect
                    // name.
                    _editor.IsEffectInGroupSelectedByUser = false;
                    method.Append("w5");
                    _editor.UpdateProgramEffect(nextGroup.EffectId);
                    method.Append("w6");
                    UpdateProgram();

                    // The full program is sent only after a 300 ms pause that follows the program
                    // update.
                    await Task.Delay(300);
                    method.Append("w7");
                    _editor.TransmitFullProgram();
                }
                else if (nextGroup.Effects.Count() == 1)
                {
                    method.Append("w8");
                    _editor.TransmitFullProgram();
                }
            }
            catch ( System.Exception e)
            {
                Tiamat.ShitHappens(e, method.ToString());
            }
        }

        public void RenderIcons()
        {
            EffectColors colors = EffectColors.FromProgramEditor(_editor.Program);
            // This needs _selector, so it may be called only while rendered.
            _selector.RenderIcons(colors);
        }

        protected override void UpdateControls()
        {
            base.UpdateControls();

            if (_selector == null)
            {
                return;
            }

            // The picker shows the group that contains the current effect, not the effect itself.
            int effect = EffectsRepository.GetGroup(_editor.Program.EffectId).EffectId;
            _selector.GroupEffectId = effect;
            UpdateColors();
        }

        private void UpdateColors()
        {
            EffectColors colors = EffectColors.FromProgramEditor(_editor.Program);
            _selector.SetColors(colors);
        }

        protected override void RemoveControls()
        {
            base.RemoveControls();
            _selector.Changed -= SelectorChangedHandler;
            _editor.RemoveElementControls(_selector);
            _selector = null;
        }

        public void UpdateLayerIcon()
        {
            _selector?.UpdateLayerIcon();
        }
    }
}
