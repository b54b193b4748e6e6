/*
 * Shows one program layer as a row in the editor: a bar view spanning three columns, plus a
 * blackout switch. Tapping the bar opens a LayerEditorBar in the slot after this row. The Layer
 * property loads the layer lazily from DataService by its position in the program's layer list and
 * caches it until UpdateControls clears the cache. Change notifications pass through
 * OnLayerChanged, which forwards them to the bar view, the geometry editor and the editor.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LayerElement : BaseLayerElement
    {
        private ILayer _layer;
        private Grid _gridLayout;

        private BaseLayerBarView _layerBarView;
        private Switch _blackoutSwitch;
        private LayerEditorBar _editorBar;

        /// <summary>
        /// Position in Program.Layers, not a layer id; the id is looked up again on each reload.
        /// </summary>
        private readonly int _programLayerIndex;

        /// <summary>
        /// Returns null when no program is loaded or the index is past the end, e.g. index 3 with
        /// three layers. A read-only layer is replaced by a new Layer with the same Id filled
        /// through CloneTo, and that copy is cached and edited. Loading also syncs the switch,
        /// which shows on for a layer that is not blacked out.
        /// </summary>
        public ILayer Layer
        {
            get
            {
                if (_layer != null)
                    return _layer;

                if (_editor.Program == null || _programLayerIndex > _editor.Program.Layers.Count - 1)
                    return null;

                var layerId = _editor.Program.Layers[_programLayerIndex];

                var dbLayer = DataService.Instance.GetLayer(layerId);

                if (dbLayer.State == LayerState.ReadOnly)
                {
                    // Clone
                    var clonedLayer = new Layer() {Id = dbLayer.Id};
                    dbLayer.CloneTo(clonedLayer);
                    dbLayer = clonedLayer;
                }

                _blackoutSwitch.IsToggled = !dbLayer.Blackout;
                
                _layer = dbLayer;

                return _layer;
            }
        }

        public bool Editing => _editorBar != null && _editorBar.EditorType != LayerEditorType.None;
        public bool IsOpened { get; set; }

        private  double HEIGHT => SelmerelSizes.StandardHeight;

        /// <summary>
        /// The row counts as active only while the program is the live system program and this
        /// index still exists in its layer list.
        /// </summary>
        protected override bool IsActive()
        {
            return _editor.Program.EffectId == (int)SpecialProgram.System_LiveProgram && _programLayerIndex < _editor.Program.Layers.Count;
        }

        public LayerElement(int elementIndex, int innerIndex, IEditor editor) : base(elementIndex, editor)
        {
            _programLayerIndex = innerIndex;
            CreateLayout();
        }

        private void CreateLayout()
        {
            _gridLayout = new Grid() { HeightRequest = HEIGHT, ColumnSpacing = SelmerelSizes.Spacing };

            _gridLayout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
            
            _gridLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = HEIGHT * 2 });
            _gridLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = HEIGHT * 2 });
            _gridLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            _gridLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

            // The switch ignores touches. The BoxView sharing column 3 receives them through its
            // TouchEffect, so every toggle passes the checks in BlackoutTouchActionHandler.
            _blackoutSwitch = new Switch
            {
                InputTransparent = true, 
                VerticalOptions = LayoutOptions.Center, 
                OnColor = SelmerelColors.AccentColor,
                Margin = new Thickness(SelmerelSizes.Spacing, 0)
            };

            var blackoutBarView = new BoxView();
            var touchEffect = new TouchEffect(false);
            touchEffect.TouchAction += BlackoutTouchActionHandler;
            blackoutBarView.Effects.Add(touchEffect);

            _layerBarView = new LayerBarView(this) { Clicked = OnLayerBarViewClickedHandler };

            _gridLayout.Children_Add(_layerBarView, 0, 0);
            Grid.SetColumnSpan(_layerBarView, 3);
            _gridLayout.Children_Add(blackoutBarView, 3, 0);
            _gridLayout.Children_Add(_blackoutSwitch, 3, 0);
        }

        private void DestroyLayout()
        {
            _gridLayout = null;
            _blackoutSwitch = null;
            _layerBarView = null;
            _editorBar = null;
        }

        /// <summary>
        /// Hide runs first so an open editor bar is closed before the layout is replaced with a
        /// fresh one.
        /// </summary>
        protected override void RenderControls()
        {
            Hide();
            CreateLayout();

            Editor.AddElementControls(ElementIndex, _gridLayout);
            
            base.RenderControls();
        }

        protected override void RemoveControls()
        {
            Hide();

            Editor.RemoveElementControls(_gridLayout);
            Editor.RemoveElementControls(_editorBar);

            DestroyLayout();

            base.RemoveControls();
        }

        /// <summary>
        /// Dropping the cache makes the next Layer access, including the bar view's refresh, reload
        /// the layer from DataService.
        /// </summary>
        protected override void UpdateControls()
        {
            _layer = null;
            
            _layerBarView.UpdateViewFromLayer();

            base.UpdateControls();
        }

        /// <summary>
        /// Acts on press only. A layer whose switch is on that is also the last highlighted layer
        /// cannot be switched off, while switching a layer back on is allowed.
        /// </summary>
        private void BlackoutTouchActionHandler(object sender, TouchActionEventArgs args)
        {
            if (args.Type != TouchActionType.Pressed)
                return;

            if (_blackoutSwitch.IsToggled && Editor.IsLastHighlightedLayer(Layer))
                return;

            ToggleBlackout();
        }

        /// <summary>
        /// Only the switch is set here; the layer's Blackout is read, not written.
        /// </summary>
        private void ToggleBlackout()
        {
            Editor.HighlightLayer(this);
            _blackoutSwitch.IsToggled = !Layer.Blackout;
        }

        /// <summary>
        /// Touch is disabled for 500 ms so repeated taps are ignored, and Show/Hide are not
        /// awaited. The null checks cover RemoveControls having destroyed the layout in the
        /// meantime.
        /// </summary>
        private async void OnLayerBarViewClickedHandler()
        {
            if (_layerBarView == null) return;
            
            _layerBarView.IsTouchEnabled = false;

            if (Editing)
                Hide();
            else
                Show();

            await Task.Delay(500);

            if (_layerBarView == null) return;
            
            _layerBarView.IsTouchEnabled = true;
        }

        /// <summary>
        /// Reuses an existing bar, refreshes its colours and inserts it after this row.
        /// ColorSelectorHeight is a lambda, so it follows later changes to the editor height.
        /// Scrolling to this row waits 600 ms.
        /// </summary>
        private async Task Show()
        {
            if (_editorBar == null)
            {
                _editorBar = new LayerEditorBar(this, ElementIndex + 1)
                {
                    HeightRequest = HEIGHT,
                    ColorSelectorHeight = () => _editor.Height - HEIGHT * 2 - 4 * SelmerelSizes.Spacing,
                    EditorType = LayerEditorType.Effect
                };
            }
            
            _editorBar.UpdateColorsFromLayer(true);

            _editor.AddElementControls(ElementIndex + 1, SelmerelSizes.Spacing, _editorBar);

            IsOpened = true;

            await Task.Delay(600);
            await Editor.ScrollToControl(ElementIndex);
        }

        /// <summary>
        /// Does nothing when there is no layout or no open bar. The bar is captured before the
        /// awaits because _editorBar can be changed by Show or DestroyLayout while it waits.
        /// </summary>
        public async Task Hide()
        {
            if (_gridLayout == null || _editorBar == null) return;

            var editorBar = _editorBar;

            await Task.Delay(800);
            await Editor.ScrollToControl(null, true);

            if (_editor.FindLayerEditor() != null)
                _editor.ToggleEditor(this, editorBar.EditorType);

            if (editorBar.EditorType == LayerEditorType.ColorEditor)
                editorBar.DeselectColor();

            Editor.RemoveElementControls(editorBar);
            _editorBar = null;

            IsOpened = false;
        }

        public bool OnStartLayerChange()
        {
            return _editor.OnStartLayerChange(this);
        }

        /// <summary>
        /// sender marks the originator so it is not told of its own change. The geometry editor
        /// hears only Resolution and Orientation changes, and the editor is always told.
        /// </summary>
        public void OnLayerChanged(object sender, LayerParam layerParam)
        {
            if (sender != _layerBarView)
                _layerBarView.OnLayerChanged(layerParam);

            var layerGeometryEditor = _editor.FindLayerGeometryEditor(Layer);
            
            if (sender != layerGeometryEditor)
            {
                if (layerParam == LayerParam.Resolution || layerParam == LayerParam.Orientation)
                    layerGeometryEditor?.OnLayerChangedHandler(layerParam);
            }

            Editor.OnLayerChanged(Layer, layerParam);
        }


        public void UpdateColorSelector()
        {
            Editor.ColorUpdated();
            _editorBar?.UpdateColorSelector();
        }

        public void UpdateColorsFromLayer(bool isInitialization)
        {
            _editorBar?.UpdateColorsFromLayer(isInitialization);
        }
    }
}
