/*
 * Shows one full-width button that, when clicked, calls ctj.AddLayer(true) and then
 * ctj.OnProgramUpdated(null). The button is built once in the constructor and reused by every
 * render.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class AddLayerElement : EditorElement
    {
        private readonly TextButton _button;

        public AddLayerElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        {
            _button = new TextButton()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Localization.Current.layers_add_layer
            };

            _button.Clicked += ButtonClickedHandler;
        }

        protected override bool IsActive()
        {
            // Inactive once the program holds 8 layers, so a ninth cannot be requested through
            // this button; the check also needs Effect to equal 999.
            return ctj.Program.Effect == 999 && ctj.Program.Layers.Count < 8;
        }

        private void ButtonClickedHandler(object sender, EventArgs e)
        {
            ctj.AddLayer(true);            
            ctj.OnProgramUpdated(null);
        }

        protected override void RenderControls()
        {
            ctj.AddElementControls(_elementIndex, _button);
            base.RenderControls();
        }

        protected override void RemoveControls()
        {
            ctj.RemoveElementControls(_button);            
            base.RemoveControls();
        }
    }
}
