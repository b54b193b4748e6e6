/*
 * Shows one program layer as a row in the program editor. A bar view spans three columns, and a
 * blackout switch lies over a touch receiver in the fourth. Tapping the bar opens or closes a
 * LayerEditorBar inserted at the next element index. Layer finds the layer through its index in
 * the program's layer list and caches it until UpdateControls clears it. Change notifications go
 * to the bar view, the geometry editor and the editor, skipping whichever of the first two sent
 * them.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{

    public class LayerElement : BaseLayerElement
    {
        /// <summary>
        /// Position in the program's Layers list, fixed at construction.
        /// </summary>
        private readonly int _programLayerIndex;

        private ILayer _layer;
        public ILayer Layer
        {
            get
            {
                if (_layer != null)
                {
                    return _layer;
                }

                // Returns null when there is no program or the index is past the end. Example:
                // index 3 with 3 layers gives null.
                if (ProgramEditor.Program == null || _programLayerIndex > ProgramEditor.Program.Layers.Count - 1)
                {
                    return null;
                }

                var layerId = ProgramEditor.Program.Layers[_programLayerIndex];
                //There is no way to modify a layer without host program 
                var layer = DataService.Instance.GetLayer(layerId);
                // A NoHost layer is cloned into a new Layer with the same Id, so edits go to the
                // copy rather than the instance returned by DataService.
                if (layer.State == LayerState.NoHost)
                {
                    var newLayer = new Layer {Id = layer.Id};
                    layer.CloneTo(newLayer);
                    layer = newLayer;
                }
                // Reading Layer also syncs the switch: the switch is on when the layer is not
                // blacked out.
                _blackoutSwitch.IsToggled = !layer.Blackout;
                _layer = layer;
                return _layer;
            }
        }

        /// <summary>
        /// True only while an editor bar exists with a type other than None.
        /// </summary>
        public bool Editing => _editorBar != null && _editorBar.EditorType != LayerEditorType.None;
        public bool IsOpened { get; set; }

        private Grid _gridLayout;
        private BaseLayerBarView _layerBarView;
        private Switch _blackoutSwitch;
        private LayerEditorBar _editorBar;

        private double HEIGHT => App.Sizes.StandardHeight;

        protected override bool IsActive()
        {
            // Active only when the program's EffectId is 999 and this index is within its Layers.
            return ProgramEditor.Program.EffectId == 999
                   && _programLayerIndex < ProgramEditor.Program.Layers.Count;
        }

        public LayerElement(int elementIndex, int innerIndex, IEditor editor) : base(
            elementIndex, editor)
        {
            _programLayerIndex = innerIndex;
            CreateLayout();
        }

        private void CreateLayout()
        {
            _gridLayout = new Grid
            {
                HeightRequest = HEIGHT,
                ColumnSpacing = App.Sizes.Spacing
            };
            // Two fixed columns twice the row height wide, then a star column and an auto column.
            // The bar spans the first three; the receiver and the switch share the fourth.
            _gridLayout.ColumnDefinitions.Add(new ColumnDefinition {Width = HEIGHT * 2});
            _gridLayout.ColumnDefinitions.Add(new ColumnDefinition {Width = HEIGHT * 2});
            _gridLayout.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});
            _gridLayout.ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Auto});
            // The switch ignores input, so taps reach the BoxView receiver under it, whose
            // TouchEffect handles blackout.
            _blackoutSwitch = new Switch
            {
                InputTransparent = true,
                VerticalOptions = LayoutOptions.Center,
                OnColor = App.Colors.AccentColor,
                Margin = new Thickness(App.Sizes.Spacing, 0)
            };
            var receiver = new BoxView();
            var effect = new TouchEffect();
            effect.TouchAction += BlackoutTouchActionHandler;
            receiver.Effects.Add(effect);
            _layerBarView = new LayerBarView(this);
            _layerBarView.Clicked = OnLayerBarViewClickedHandler;
            _gridLayout.Children.Add(_layerBarView, 0, 0);
            Grid.SetColumnSpan(_layerBarView, 3);
            _gridLayout.Children.Add(receiver, 3, 0);
            _gridLayout.Children.Add(_blackoutSwitch, 3, 0);
        }

        private void DestroyLayout()
        {
            _gridLayout = null;
            _blackoutSwitch = null;
            _layerBarView = null;
            _editorBar = null;
        }

        protected override void RenderControls()
        {
            // Hides any open editor bar and builds a new grid before adding it to the editor.
            Hide();
            CreateLayout();
            Editor.AddElementControls(_elementIndex, _gridLayout);
            base.RenderControls();
        }

        protected override void RemoveControls()
        {
            Hide();
            // Both views are removed from the editor before DestroyLayout drops the references.
            Editor.RemoveElementControls(_gridLayout);
            Editor.RemoveElementControls(_editorBar);
            DestroyLayout();
            base.RemoveControls();
        }
        
        protected override void UpdateControls()
        {
            // Clearing the cache makes the next Layer read fetch the layer from DataService again.
            _layer = null;
            _layerBarView.UpdateViewFromLayer();
            base.UpdateControls();
        }

        private void BlackoutTouchActionHandler(object sender, TouchActionEventArgs args)
        {
            // Acts only when the touch is released.
            if (args.Type != TouchActionType.Released)
            {
                return;
            }

            // A lit layer that is the last highlighted one cannot be blacked out.
            if (_blackoutSwitch.IsToggled && Editor.IsLastHighlightedLayer(Layer))
            {
                return;
            }

            ToggleBlackout();
        }

        private void ToggleBlackout()
        {
            // After HighlightLayer, the switch is set from the layer's current Blackout value.
            Editor.HighlightLayer(this);
            _blackoutSwitch.IsToggled = !Layer.Blackout;
        }

        private async void OnLayerBarViewClickedHandler()
        {
            if (_layerBarView == null)
            {
                return;
            }

            // Touch stays disabled for 500 ms to absorb repeated taps. The bar view is checked
            // again afterwards because the layout may have been destroyed during the delay.
            _layerBarView.IsTouchEnabled = false;
            if (Editing)
            {
                Hide();
            }
            else
            {
                Show();
            }

            await Task.Delay(500);
            if (_layerBarView == null)
            {
                return;
            }

            _layerBarView.IsTouchEnabled = true;
        }
        
        private void Show()
        {
            // An existing bar is reused. The color selector height is computed on each call:
            // editor height minus two rows and four spacings, for example 800 - 100 - 20 = 680.
            if (_editorBar == null)
            {
                _editorBar = new LayerEditorBar(this, ElementIndex + 1)
                {
                    HeightRequest = HEIGHT,
                    ColorSelectorHeight = () => ProgramEditor.Height - HEIGHT * 2 - App.Sizes.Spacing * 4,
                    EditorType = LayerEditorType.Effect
                };
            }

            _editorBar.UpdateColorsFromLayer(true);
            ProgramEditor.AddElementControls(ElementIndex + 1, 0, _editorBar);
            IsOpened = true;
            Editor.ScrollToControl(_elementIndex);
        }

        public void Hide()
        {
            // Nothing is open to hide without both a layout and an editor bar.
            if (_gridLayout == null || _editorBar == null)
            {
                return;
            }

            if (ProgramEditor.FindLayerEditor() != null)
            {
                ProgramEditor.ToggleEditor(this, _editorBar.EditorType);
            }

            // A color editor deselects its color before the bar is removed.
            if (_editorBar.EditorType == LayerEditorType.ColorEditor)
            {
                _editorBar.DeselectColor();
            }

            Editor.RemoveElementControls(_editorBar);
            _editorBar = null;
            IsOpened = false;
        }

        public bool OnStartLayerChange()
        {
            return ProgramEditor.OnStartLayerChange(this);
        }

        public void OnLayerChanged(object sender, LayerParam layerParam)
        {
            // The sender is not notified, so a change does not echo back to the view that made it.
            if (sender != _layerBarView)
            {
                _layerBarView.OnLayerChanged(layerParam);
            }

            var geometryEditor = ProgramEditor.FindLayerGeometryEditor(Layer);
            if (sender != geometryEditor)
            {
                // The geometry editor is only told about geometry and rotation changes.
                if (layerParam == LayerParam.Geometry || layerParam == LayerParam.Rotation)
                {
                    geometryEditor?.OnLayerChangedHandler(layerParam);
                }
            }

            Editor.OnLayerChanged(Layer, layerParam);
        }

        public void UpdateColorSelector()
        {
            Editor.ColorUpdated();
            // The bar is null while the editor is closed, so only the editor is updated then.
            _editorBar?.UpdateColorSelector();
        }

        public void UpdateColorsFromLayer(bool isInitialization)
        {
            _editorBar?.UpdateColorsFromLayer(isInitialization);
        }


        private void DebugButtonClickedHandler(object sender, EventArgs e)
        {
            Editor.DebugLayer(this);
        }
    }
}
