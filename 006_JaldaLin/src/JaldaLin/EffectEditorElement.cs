/*
 * Edits the colours of the program's current effect and owns a nested ColorSelectorElement placed
 * in the next editor row. It acts as that element's colour holder: a click on a colour button in
 * its EffectEditorView sets the selected button index, and the nested element is then re-evaluated
 * so the selector appears or disappears. Slider moves come back through UpdateColor, which writes
 * the colour into the view and the program and transmits it. The random button instead rewrites
 * the colour table in the chaser config.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JaldaLin.Ext.Color;
using Xamarin.Forms;

namespace JaldaLin
{
    public class EffectEditorElement : EditorElement, IColorHolder
    {
        private EffectEditorView _effectEditorView;
        private readonly ColorSelectorElement _colorSelectorElement;

        /// <summary>
        /// Держит выделенный в данный момент цвет
        /// </summary>
        public TrueColor SelectedColor
        {
            get
            {
                // Non-null only for button indices 0 to 3 and while an effect is shown; removal
                // resets _currentEffectId to -1, so the selector loses its colour.
                if (_buttonIndex >= 0 && _buttonIndex <= 3 && _currentEffectId != -1)
                    return _editor.Program.GetColor(_buttonIndex);
                return null;
            }
        }

        private int _currentEffectId = -1;
        private int _buttonIndex = -1;

        public EffectEditorElement(int elementIndex, IEditor editor)
            : base(elementIndex, editor)
        {
            // The selector sits one row below and takes the editor height left after this view and
            // a 10-unit gap.
            _colorSelectorElement = new ColorSelectorElement(elementIndex + 1, editor, this)
            {
                ColorSelectorHeight = () => _editor.Height - App.Sizes.EffectEditorHeight - 10
            };
        }

        protected override bool IsActive()
        {
            var effect = EffectsRepository.GetEffect(_editor.Program.EffectId);
            // Shown only when the effect has something to edit: colours, a chaser or a background.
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
            // Resetting the effect id first makes SelectedColor null, so the nested selector
            // removes itself on the next line.
            _currentEffectId = -1;
            _colorSelectorElement.OnProgramUpdated();
        }

        private Color[] GetColors(Effect effect)
        {
            var colors = new List<Color>();
            for (var i = 0; i < effect.ColorsCount; i++)
                colors.Add(_editor.Program.GetColor(i).ToColor());
            return colors.ToArray();
        }

        protected override void UpdateControls()
        {
            base.UpdateControls();
            var effect = EffectsRepository.GetEffect(_editor.Program.EffectId);
            if (effect == null)
                return;
            _currentEffectId = _editor.Program.EffectId;
            var config = new ChaserConfig(_editor.Program.RandomChaserConfig);
            // Colour table 0 means the random colour profile is on.
            var randomEnabled = config.GetColorTable() == 0;
            _effectEditorView.UpdateView(GetColors(effect), effect.ChaserEnabled, effect.HasBackground, randomEnabled);
            _colorSelectorElement.OnProgramUpdated();
        }

        /// <summary>
        /// Вызывается когда пользователь клацнул на цветовой кнопке
        /// </summary>
        private void ColorButtonClickedHandler(object sender, ColorRadioButtonEventArgs e)
        {
            // A deselection yields -1, which makes SelectedColor null and removes the selector on
            // the call below.
            _buttonIndex = e.IsSelected ? e.ButtonIndex : -1;
            // The event's ShouldScroll is inverted into the selector's one-shot suppress flag
            // before the selector renders.
            _colorSelectorElement.SupressScrollingOnce = !e.ShouldScroll;
            _colorSelectorElement.OnProgramUpdated();
            if (_buttonIndex != -1)
                App.Current.CorePage.ShowHint(Hints.HINT_CLOSE_COLORPICKER, sender as View);
        }

        public void HideColorSelector()
        {
            _effectEditorView?.HideColorSelector();
        }

        private void RandomButtonClickedHandler(bool randomSelected, bool backgroundSelected)
        {
            var config = new ChaserConfig(_editor.Program.RandomChaserConfig);
            config.SetColorTable(randomSelected ? 0 : 1); //Включает ли авто-цвет. В случае 0 - установить random профиль
            // The config is stored back in its decimal form, then listeners are notified and the
            // program is sent.
            _editor.Program.RandomChaserConfig = config.GetDec();
            _editor.ColorUpdated();
            _editor.TransmitProgramForChaserConfig();
            // When random is switched on, the view has already cleared every colour button, so
            // backgroundSelected is false and the selector is closed.
            if (!backgroundSelected)
                HideColorSelector();
        }

        /// <summary>
        /// Вызывается когда слайдер начал двигаться
        /// </summary>
        /// <returns>True, если слайдеру разрешено двигаться</returns>
        public bool CanUpdateColor()
        {
            return true;
        }

        /// <summary>
        /// Вызывается когда ползунок перемещается
        /// </summary>
        public void UpdateColor()
        {
            // The visible button is updated first, then program parameters are derived from the
            // colour before the program is transmitted.
            _effectEditorView.SetColor(_buttonIndex, SelectedColor.ToColor());
            _editor.Program.UpdateParamsFromColor(_buttonIndex);
            _editor.TransmitProgram();
            _editor.ColorUpdated();
        }

        /// <summary>
        /// Скролит вьюпорт таким образом, чтобы показать самый низ этого повьюпорта, т.е. контрол выбора цвета
        /// </summary>
        public async void ScrollToColorSelector(System.Action callback)
        {
            // Callers cannot await this async void method; they learn that scrolling is done only
            // through the callback, after a 100 ms wait.
            await Task.Delay(100);
            _editor.ScrollToControl(_elementIndex, 0, callback);
        }

        public void EndEditing()
        {
            _colorSelectorElement.EndEditing();
        }
    }
}
