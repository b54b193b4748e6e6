/*
 * Title row, shown for every program. It displays the effect's own name after the user picked an
 * effect within a group, the group name otherwise, and "- - -" when there is no program. The
 * update steps append markers to a StringBuilder, and any exception is reported with the markers
 * reached. In that case the label keeps its previous text.
 */
using System.Text;
using Selmerel.Core;
using Xamarin.Forms;
using Selmerel.Remote.Forms;

namespace JaldaLin
{
    public class EffectNameElement : EditorElement
    {
        private Label _label;

        public EffectNameElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        {
        }

        protected override bool IsActive()
        {
            return true;
        }

        protected override void RenderControls()
        {
            base.RenderControls();
            _label = new SelmerelLabel
            {
                HeightRequest = SelmerelSizes.StandardHeight,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            _editor.AddElementControls(_elementIndex, SelmerelSizes.Spacing, _label);
        }

        protected override void UpdateControls()
        {
            base.UpdateControls();

            var method = new StringBuilder();
            try
            {
                method.Append("s1");
                // Guards against updates that arrive while the label is not rendered.
                if (_label == null)
                {
                    method.Append("s2");
                    return;
                }

                string title = "- - -";
                if (_editor.Program != null)
                {
                    method.Append("s3");
                    int effectId = _editor.Program.EffectId;
                    // EffectSelectorElement sets this flag, and EffectGroupSelectorElement clears
                    // it.
                    if (_editor.IsEffectInGroupSelectedByUser)
                    {
                        method.Append("s4");
                        title = EffectsRepository.GetEffect(effectId).Name;
                        method.Append("s5");
                    }
                    else
                    {
                        method.Append("s6");
                        title = EffectsRepository.GetGroup(effectId).Name;
                        method.Append("s7");
                    }
                    method.Append("s8");
                }

                _label.Text = title;
                method.Append("s9");
            }
            catch ( System.Exception e )
            {
                Tiamat.ShitHappens(e, method.ToString());
            }
        }

        protected override void RemoveControls()
        {
            base.RemoveControls();
            _editor.RemoveElementControls(_label);
            _label = null;
        }
    }
}
