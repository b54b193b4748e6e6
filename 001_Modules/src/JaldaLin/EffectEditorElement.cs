/*
 * Effect color editing row that also acts as the color holder for a ColorSelectorElement it owns,
 * placed at the next element index. The row is active when the current effect has colors, a chaser
 * or a background. Its updates push the program's colors and random state into EffectEditorView.
 * Button clicks, updates and removal each re-run the owned selector's OnProgramUpdated, so that
 * selector appears only while a button index from 0 to 3 is selected for a shown effect. Random
 * toggles and color edits write back into the program and transmit it.
 */
using Xamarin.Forms;
using Selmerel.Core;
using Eltaza.EffectSets;
using System;
using System.Threading.Tasks;
using Selmerel.Remote.Forms;

namespace JaldaLin
{
    public class EffectEditorElement : EditorElement, IColorHolder
    {
        private EffectEditorView _effectEditorView;
        private readonly ColorSelectorElement _colorSelectorElement;

        public TrueColor SelectedColor
        {
            get
            {
                // Returns null while no button is selected (index -1) or while the row has no
                // shown effect (-1). Either case makes the owned color selector inactive.
                if (_buttonIndex >= 0 && _buttonIndex <= 3 && _currentEffectId != -1)
                {
                    return _editor.Program.GetColor(_buttonIndex);
                }
                return null;
            }
        }

        private int _currentEffectId = -1;
        private int _buttonIndex = -1;

        public EffectEditorElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        {
            // Example height: an editor height of 700 with an EffectEditorHeight of 60 gives 700 −
            // 60 − 10 = 630 for the selector.
            _colorSelectorElement = new ColorSelectorElement(elementIndex + 1, editor, this)
            {
                ColorSelectorHeight = () => _editor.Height - SelmerelSizes.EffectEditorHeight - 10
            };
        }

        protected override bool IsActive()
        {
            Effect effect = EffectsRepository.GetEffect(_editor.Program.EffectId);
            return effect != null && (effect.ColorsCount > 0 || effect.ChaserEnabled || effect.HasBackground);
        }

        protected override void RenderControls()
        {
            base.RenderControls();

            _effectEditorView = new EffectEditorView();
            _effectEditorView.RandomButtonClicked += RandomButtonClickedHandler;
            _effectEditorView.ColorButtonClicked += ColorButtonClickedHandler;

            _editor.AddElementControls(_elementIndex, 10, _effectEditorView);
        }

        protected override void RemoveControls()
        {
            base.RemoveControls();
            _effectEditorView.RandomButtonClicked -= RandomButtonClickedHandler;
            _effectEditorView.ColorButtonClicked -= ColorButtonClickedHandler;
            _editor.RemoveElementControls(_effectEditorView);
            _effectEditorView = null;
            // Resetting the effect id before notifying the owned selector makes SelectedColor
            // null, so that selector removes itself as well.
            _currentEffectId = -1;
            _colorSelectorElement.OnProgramUpdated();
        }

        private Color[] GetColors(Effect effect)
        {
            var listOfColors = new System.Collections.Generic.List<Color>();

            // One program color is collected for each color the effect uses, in index order.
            for (int index = 0; index < effect.ColorsCount; index++)
            {
                listOfColors.Add(_editor.Program.GetColor(index).ToColor());
            }

            return listOfColors.ToArray();
        }
        protected override void UpdateControls()
        {
            base.UpdateControls();

            Effect effect = EffectsRepository.GetEffect(_editor.Program.EffectId);
            if (effect == null)
            {
                return;
            }
            _currentEffectId = _editor.Program.EffectId;
            // A color table of 0 means random. RandomButtonClickedHandler writes 0 when random is
            // selected and 1 otherwise.
            bool randomSelected = new ChaserConfig(_editor.Program.RandomChaserConfig).GetColorTable() == 0;
            _effectEditorView.UpdateView(GetColors(effect), effect.ChaserEnabled, effect.HasBackground, randomSelected);
            _colorSelectorElement.OnProgramUpdated();
        }

        private void ColorButtonClickedHandler(object sender, ColorRadioButtonEventArgs e)
        {
            // A deselected button clears the index to -1, so the following OnProgramUpdated
            // removes the color selector. A selected button shows it.
            _buttonIndex = e.IsSelected ? e.ButtonIndex : -1;
            _colorSelectorElement.OnProgramUpdated();

            if (_buttonIndex != -1 && !SystemInfo.Current.IsMaui)
            {
                SelmerelNavigation.Current.ShowHint(Hint.CustomColor, sender as View);
            }
        }

        public void HideColorSelector()
        {
            _effectEditorView?.HideColorSelector();
        }

        private void RandomButtonClickedHandler(bool randomSelected, bool backgroundSelected)
        {
            ChaserConfig chaserConfig = new ChaserConfig(_editor.Program.RandomChaserConfig);
            // The chaser config is decoded from the program, its color table is changed, and it is
            // encoded back with GetDec before transmission.
            chaserConfig.SetColorTable(randomSelected ? 0 : 1);
            _editor.Program.RandomChaserConfig = chaserConfig.GetDec();
            _editor.ColorUpdated();
            _editor.TransmitProgramForChaserConfig();

            if (!backgroundSelected)
            {
                // HideColorSelector deselects the current button in the view, which raises
                // ColorButtonClicked with IsSelected false and so removes the color selector.
                HideColorSelector();
            }
        }

        public bool CanUpdateColor()
        {
            return true;
        }

        /// <summary>
        /// Relies on a selected button: SelectedColor must be non-null here. The view button is
        /// recolored, then program parameters are derived from that color, then the program is
        /// transmitted.
        /// </summary>
        public void UpdateColor()
        {
            _effectEditorView.SetColor(_buttonIndex, SelectedColor.ToColor());
            _editor.Program.UpdateParamsFromColor(_buttonIndex);

            _editor.TransmitProgram();
            _editor.ColorUpdated();
        }

        public async Task ScrollToColorSelector()
        {
            // The owned selector sits at this element's index + 1, so subtracting 1 scrolls to
            // this row.
            await _editor.ScrollToControl(_colorSelectorElement.ElementIndex - 1, false);
        }

        public void EndEditing()
        {
            _colorSelectorElement.EndEditing();
        }
    }
}
