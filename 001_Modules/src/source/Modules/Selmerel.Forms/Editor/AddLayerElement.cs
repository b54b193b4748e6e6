/*
 * Editor row with one button that adds a layer to the edited program. The row shows only while the
 * program's Effect is 999 and it has fewer than 8 layers. Pressing the button adds the layer and
 * then reports the program as updated.
 */
using System;
using Selmerel.UI.Forms;
using Xamarin.Forms;
using Selmerel.Core;
namespace JaldaLin
{
    public class AddLayerElement : EditorElement
    {
        readonly TextButton _button;

        public AddLayerElement(int elementIndex, IEditor editor) : base(elementIndex, editor)
        {
            _button = new TextButton
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Text = Localization.Current.layers_add_layer
            };
            _button.Clicked += ButtonClickedHandler;
        }

        protected override bool IsActive()
        {
            return _editor.Program.Effect == 999 && _editor.Program.Layers.Count < 8;
        }

        void ButtonClickedHandler(object sender, EventArgs e)
        {
            _editor.AddLayer(true);
            // Runs after AddLayer, so any refresh it triggers sees the new layer count; once there
            // are 8 layers, IsActive returns false.
            _editor.OnProgramUpdated(null);
        }

        protected override void RenderControls()
        {
            _editor.AddElementControls(_elementIndex, _button);
            base.RenderControls();
        }

        protected override void RemoveControls()
        {
            _editor.RemoveElementControls(_button);
            base.RemoveControls();
        }
    }
}
