/*
 * Hosts the program editor as a scrolling grid of editor elements, each placed on a fixed row
 * index. UpdateProgramFromDataService loads or creates the edited Program and then calls
 * OnProgramUpdated, which refreshes every element; elements report back through the IEditor
 * members. Layers use copy-on-write: OnStartLayerChange copies a saved layer before it is edited,
 * and OnLayerChanged queues the edit on the layer transmit and save throttlers. At most one layer
 * editor element is kept in _elements, opened and closed by ToggleEditor. The Program instance and
 * the _isAppeared flag are shared by all these paths.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JaldaLin
{
    public class EditorTab : BaseTab, IEditor
    {
        /// <summary>
        /// Receives effect ids from UpdateProgramEffect.
        /// </summary>
        private readonly ProgramEffectUpdater _programEffectUpdater;

        /// <summary>
        /// The two program throttlers differ only in the flag passed at construction;
        /// TransmitProgram uses the first and TransmitProgramForChaserConfig the second.
        /// </summary>
        private readonly ProgramTransmitThrottler _programTransmitThrottler;
        private readonly ProgramTransmitThrottler _fullProgramTransmitThrottler;
        /// <summary>
        /// Carries layer messages (null, reset, copy, edit, call layers) for the Program assigned
        /// to it in UpdateProgramFromDataService.
        /// </summary>
        private readonly LayerTransmitThrottler _layerTransmitThrottler;
        private readonly LayerSaveThrottler _layerSaveThrottler;

        /// <summary>
        /// Every element that receives OnProgramUpdated, including the eight layer elements and,
        /// while one is open, the layer editor element.
        /// </summary>
        private readonly List<EditorElement> _elements;

        private readonly ProgramNameElement _programNameElement;
        private readonly EffectGroupSelectorElement _effectGroupSelectorElement;
        private readonly EffectNameElement _effectNameElement;
        private readonly EffectSelectorElement _effectSelectorElement;
        private readonly EffectEditorElement _effectEditorElement;
        private readonly LayerDebugElement _layersDebugElement;
        private readonly FadeElement _fadeElement;

        private readonly ElementGrid _elementGrid;
        private readonly CustomScrollView _scrollView;

        private readonly ToolbarButton _saveButton;

        /// <summary>
        /// True between OnAppearing and OnDisappearing; SetLayersBroadcastingWarning enables the
        /// warning only while it is set.
        /// </summary>
        private bool _isAppeared;
        private bool _isEffectSelectedByUser;

        public IProgram Program { get; private set; }

        public bool ScrollEnabled
        {
            get => _scrollView.Scrollable;
            // On Android the scroll view is also made input-transparent while scrolling is off, so
            // touches pass through it.
            set
            {
                if (Device.RuntimePlatform == "Android")
                    _scrollView.InputTransparent = !value;
                _scrollView.Scrollable = value;
            }
        }

        public bool IsEffectInGroupSelectedByUser
        {
            get => _isEffectSelectedByUser;
            set
            {
                // Refreshes the effect name element only on a real change, not on every
                // assignment.
                if (_isEffectSelectedByUser == value)
                    return;
                _isEffectSelectedByUser = value;
                _effectNameElement.OnProgramUpdated();
            }
        }

        public double AbsoluteY => this.GetAbsoluteY();

        /// <summary>
        /// Renders the effect selector icons first and the group selector icons 100 ms later; as
        /// async void, callers cannot await the second render.
        /// </summary>
        public async void ColorUpdated()
        {
            _effectSelectorElement.RenderIcons();
            await Task.Delay(100);
            _effectGroupSelectorElement.RenderIcons();
        }

        private readonly List<LayerElement> _layerElements = new List<LayerElement>();

        private readonly Grid _mainlayout;

        /// <summary>
        /// Row layout: rows 0–4 are the fixed program and effect elements, rows 5–28 hold the
        /// layers, and rows 29–45 hold the layer controls and global parameters.
        /// </summary>
        public EditorTab()
        {
            _programEffectUpdater = new ProgramEffectUpdater(this);

            _programTransmitThrottler = new ProgramTransmitThrottler(this, false);
            _fullProgramTransmitThrottler = new ProgramTransmitThrottler(this, true);
            _layerTransmitThrottler = new LayerTransmitThrottler(200);
            _layerSaveThrottler = new LayerSaveThrottler();

            // Every element adds its controls to this grid through the AddElementControls
            // overloads.
            _elementGrid = new ElementGrid(100) { Padding = new Thickness(SelmerelSizes.EditorPadding, 0) };

            _mainlayout = new Grid();

            _scrollView = new CustomScrollView
            {
                Content = _elementGrid,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };

            _mainlayout.Children.Add(_scrollView);
            
            Content = _mainlayout;

            _programNameElement = new ProgramNameElement(0, this);
            _effectGroupSelectorElement = new EffectGroupSelectorElement(1, this);
            _effectNameElement = new EffectNameElement(2, this);
            _effectSelectorElement = new EffectSelectorElement(3, this);
            _effectEditorElement = new EffectEditorElement(4, this);

            _layersDebugElement = new LayerDebugElement(30, this);
            _fadeElement = new FadeElement(41, this);

            _elements = new List<EditorElement>
            {
                _programNameElement,
                _effectGroupSelectorElement,
                _effectNameElement,
                _effectSelectorElement,
                _effectEditorElement,

                new AddLayerElement(29, this),
                _layersDebugElement,

                new LayersSeparatorElement("GLOBAL PARAMETERS", 31, this),

                new ChaserSeparatorElement(Localization.Current.editor_chaser_title, 32, this),
                new EmphasisElement(33, this),
                new SoftnessElement(34, this),
                new AutoBpmElement(35, this),

                new ChaserSeparatorElement(Localization.Current.editor_chaser_movement, 36, this),
                new FadeInElement(37, this),
                new FadeInSpeedElement(38, this),
                new SpeedElement(39, this),
                _fadeElement,

                new StrobeElement(42, this),

                new BrightnessElement(44, this),
                new FlashElement(45, this),
            };


            // Creates eight layer elements on rows 5, 8, …, 26 with layer indexes 0–7. Each has
            // spare rows after it; ToggleEditor places a layer editor at ElementIndex + 2, for
            // example row 7 for the first layer.
            var layerIndex = 0;
            for (int elementIndex = 5; elementIndex < 29; elementIndex += 3)
            {
                var layerElement = new LayerElement(elementIndex, layerIndex++, this);
                _layerElements.Add(layerElement);
                _elements.Add(layerElement);
            }

            _saveButton = new ToolbarButton("toolbar_ic_action_save.png") { IsVisible = false };
            _saveButton.Clicked += SaveButtonClickedHandler;
        }

        /// <summary>
        /// Drops the current Program and reloads it from the data service. As async void,
        /// exceptions are caught here and written to the console rather than passed to the caller.
        /// </summary>
        public async void OnProgramForEditorChanged()
        {
            try
            {
                _effectEditorElement.HideColorSelector();
                Program = null;
                UpdateProgramFromDataService();
            }
            catch (Exception ex)
            {
                Debugger.Break();
                Console.WriteLine("ex: " + ex.Message);
            }
        }

        public override IEnumerable<SelmerelImageButton> GetToolbarButtons()
        {
            return new[] { _saveButton };
        }

        /// <summary>
        /// Uses the program taken from the data service as a clone, or a new program with default
        /// values when none is waiting. The throttlers must get the new Program before
        /// OnProgramUpdated runs, because that call may add a layer and send messages through them.
        /// </summary>
        private void UpdateProgramFromDataService()
        {
            var selectedProgram = DataService.Instance.TakeProgramForEditor();

            IProgram program;
            if (selectedProgram == null)
            {
                program = ProgramFactory.CreateProgram();
                program.SetDefaultValues();
            }
            else
            {
                // The clone's target list is cleared and rebuilt by adding each target of the
                // source through AddTarget.
                program = ProgramFactory.CreateClonedProgram(selectedProgram, true);
                if (selectedProgram.TargetCount > 0)
                {
                    program.TargetList?.Clear();
                    foreach (var targetItem in selectedProgram.TargetList)
                    {
                        program.AddTarget(targetItem);
                    }
                }
            }

            _fadeElement.Reset();
            Program = program;
            _saveButton.IsVisible = CanSave();
            _effectGroupSelectorElement?.UpdateLayerIcon();

            _layerTransmitThrottler.Program = program;
            _layerSaveThrottler.Program = program;

            if (Program.EffectId == 999 && Program.Layers.Count == 0)
                Debugger.Break();

            DataService.Instance.FreeNotUsedLayers();
            OnProgramUpdated();

            // Closes a layer element left in editing state by the previous program.
            _layerElements.FirstOrDefault(x => x.Editing)?.Hide();
        }

        /// <summary>
        /// Saving is refused for a program whose Id is 0, for one opened from TEM, and while a
        /// scene is being edited.
        /// </summary>
        public bool CanSave()
        {
            if (Program == null)
                Debugger.Break();

            if (Program.Id == 0)
                return false;

            if (Program.IsOpenedFromTEM)
                return false;

            if (DataService.Instance.EditedScene != null)
                return false;

            return true;
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();
            // Set before the delay so that the broadcasting warning below can be enabled.
            _isAppeared = true;

            await Task.Delay(300);

            // Keeps an existing Program and only refreshes the warning. A null Program (first
            // appearance, or a TEM program cleared in OnDisappearing) is loaded fresh.
            if (Program != null)
                SetLayersBroadcastingWarning(true);
            else
                UpdateProgramFromDataService();

            // A one-shot request: the flag is cleared before the full program is sent.
            if (DataService.Instance.TransmitProgramOnEditorAppear)
            {
                DataService.Instance.TransmitProgramOnEditorAppear = false;
                TransmitFullProgram();
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            // Cleared first so that any later call to SetLayersBroadcastingWarning leaves the
            // warning off.
            _isAppeared = false;

            // Each step appends a marker, so the text passed with a caught exception shows how far
            // the method got.
            var sb = new StringBuilder();
            try
            {
                SetLayersBroadcastingWarning(false);
                HighlightAllLayers();

                sb.Append("s1");
                _effectEditorElement.EndEditing();

                sb.Append("s2");
                _programNameElement.EndEditing();

                sb.Append("s3");
                if (Program != null && Program.IsOpenedFromTEM)
                {
                    sb.Append("s4");
                    // Clearing a TEM program makes the next OnAppearing load a program again.
                    Program = null;
                }

                sb.Append("s5");
            }
            catch (Exception ex)
            {
                Tiamat.ShitHappens(ex, sb.ToString());
            }
        }

        /// <summary>
        /// Layers are cleared unless EffectId is 999. The edited program is then copied into the
        /// selected program, saved and shown on tiles.
        /// </summary>
        private void SaveButtonClickedHandler()
        {
            if (Program.EffectId != 999)
            {
                Program.Layers?.Clear();
            }
            Program.IsTile = true;

            ProgramFactory.CloneTo(Program, DataService.Instance.SelectedProgram);
            DataService.Instance.SavePrograms(new[] { DataService.Instance.SelectedProgram });
            DataService.Instance.UpdateTilePrograms(DataService.Instance.SelectedProgram);

            // Marks the first Layers.Count layer elements as saved, so the next edit to them goes
            // through the copy in OnStartLayerChange.
            for (int i = 0; i < Program.Layers.Count; i++)
                _layerElements[i].Layer.State = LayerState.Saved;

            DataService.Instance.SaveLayers(Program.Layers);

            SelmerelNavigation.Current.ShowTab(2);
            PassOnControl.OnImportantChanges();
        }

        public void RemoveElementControls(params View[] controls)
        {
            _elementGrid.RemoveElementControls(controls);
        }

        public void AddElementControls(int rowIndex, DoubleLabel label, params View[] controls)
        {
            _elementGrid.AddElementControls(rowIndex, label, controls);
        }

        public void AddElementControls(int rowIndex, params View[] controls)
        {
            _elementGrid.AddElementControls(rowIndex, controls);
        }

        public void AddElementControls(int rowIndex, double spacing, params View[] controls)
        {
            _elementGrid.AddElementControls(rowIndex, spacing, controls);
        }

        public void AddElementControls(int rowIndex, double spacing, DoubleLabel label, params View[] controls)
        {
            _elementGrid.AddElementControls(rowIndex, spacing, label, controls);
        }

        public void UpdateProgramEffect(int effectId)
        {
            _programEffectUpdater.UpdateEffect(effectId);
        }

        /// <summary>
        /// Marks the program as not a tile. With EffectId 999 it ensures at least one layer, and
        /// otherwise closes any layer editor. It then refreshes every element except the sender
        /// that reported the change.
        /// </summary>
        public void OnProgramUpdated(EditorElement sender = null)
        {
            Program.IsTile = false;

            if (Program.EffectId == 999)
            {
                if (Program.Layers.Count == 0)
                {
                    AddLayer(false);
                }
            }
            else
            {
                RemoveLayerEditor();
            }

            SetLayersBroadcastingWarning(true);

            // Iterates a snapshot, so a handler that changes _elements does not break the loop.
            foreach (var editorElement in _elements.ToArray())
            {
                if (editorElement != sender)
                    editorElement.OnProgramUpdated();
            }

            var chaserConfig = new ChaserConfig(Program.RandomChaserConfig);
            var noColor = chaserConfig.GetColorTable() == 0;

            // The color selector is hidden when the random chaser has no color table (table value
            // 0), or when EffectId is 15.
            if ((Program.RandomChaserEnabled && noColor) || Program.EffectId == 15)
                _effectEditorElement.HideColorSelector();
        }

        /// <summary>
        /// True only when the highlighted layers share exactly one Id and the first of them is this
        /// layer. With no highlighted layers the distinct count is 0, so the result is false and
        /// First is never evaluated.
        /// </summary>
        public bool IsLastHighlightedLayer(ILayer layer)
        {
            var highlitedLayers = GetHighlightedLayers();
            return highlitedLayers.Select(x => x.Id).Distinct().Count() == 1
                && highlitedLayers.First() == layer;
        }

        /// <summary>
        /// A layer counts as highlighted when its Id is in Program.Layers and it is not blacked
        /// out. HighlightLayer toggles Blackout.
        /// </summary>
        private IEnumerable<ILayer> GetHighlightedLayers()
        {
            return _layerElements
                .Where(x => x.Layer != null && Program.Layers.Contains(x.Layer.Id))
                .Select(x => x.Layer)
                .Where(x => !x.Blackout);
        }

        /// <summary>
        /// The scroll offset is the sum of the heights of all rows before the index, plus dy. For
        /// example, index 3 with row heights 40, 60 and 50 scrolls to 150 + dy.
        /// </summary>
        public async void ScrollToControl(int index, double dy = 0.0, Action callback = null)
        {
            double height = dy + _elementGrid.RowDefinitions
                .Where(x => _elementGrid.RowDefinitions.IndexOf(x) < index)
                .Sum(x => x.Height.Value);

            await _scrollView.ScrollToAsync(0, height, false);
            callback?.Invoke();
        }

        public void SetScrollable(bool scrollable) => ScrollEnabled = scrollable;

        public Task ScrollToControl(Element element = null, bool animate = false) => element == null
            ? _scrollView.ScrollToAsync(0, 0, animate) : _scrollView.ScrollToAsync(element, ScrollToPosition.Start, animate);

        /// <summary>
        /// Turns the callback of the async void overload into an awaitable task that completes
        /// after the scroll.
        /// </summary>
        public Task ScrollToControl(int index, bool animate = false)
        {
            var scrolled = new TaskCompletionSource<bool>();
            ScrollToControl(index, 0.0, () => scrolled.TrySetResult(true));
            return scrolled.Task;
        }

        public void TransmitFullProgram()
        {
            OnTransmitProgram(true, true);
        }

        public void TransmitProgramForChaserConfig()
        {
            _fullProgramTransmitThrottler.Send();
        }

        public void TransmitProgramThrottled(bool sendFull)
        {
            OnTransmitProgram(sendFull, true);
        }

        public void TransmitProgram()
        {
            _programTransmitThrottler.Send();
        }

        private void OnTransmitProgram(bool sendFull, bool shortTimed)
        {
            CoreService.Current.SendProgramFromEditor(Program, sendFull, shortTimed);
        }

        /// <summary>
        /// Tapping the same layer element with the same editor type closes its editor. Otherwise
        /// any other opened layer element is hidden, the old editor is removed and a new one is
        /// created, so at most one layer editor exists at a time.
        /// </summary>
        public void ToggleEditor(LayerElement layerElement, LayerEditorType editorType)
        {

            var tappedLayerEditor = FindLayerEditor();

            var needRemoveEditor = tappedLayerEditor != null &&
                                   tappedLayerEditor.LayerElement == layerElement &&
                                   tappedLayerEditor.EditorType == editorType;

            var openedLayerElement = _layerElements.FirstOrDefault(x => x.IsOpened);
            if (openedLayerElement != null && openedLayerElement != layerElement)
            {
                openedLayerElement.Hide();
            }

            RemoveLayerEditor();

            if (needRemoveEditor)
                return;

            var index = layerElement.ElementIndex + 2;

            LayerEditorElement layerEditorElement;
            if (editorType == LayerEditorType.Effect)
                layerEditorElement = new LayerEffectEditorElement(index, this, layerElement);
            else
                layerEditorElement = new LayerGeometryEditorElement(index, this, layerElement);

            // Added to _elements so that later OnProgramUpdated calls and FindLayerEditor reach
            // it; it is refreshed once immediately.
            _elements.Add(layerEditorElement);
            layerEditorElement.OnProgramUpdated();

            _layersDebugElement?.UpdateWithLayer(layerElement.Layer);
        }

        /// <summary>
        /// Returns false only when OnStartLayerChange refuses, which cannot happen with a null
        /// element. The new layer is sent as null, then reset, then one edit per color and emphasis
        /// parameter. withCall also saves the program and sends call layers; OnProgramUpdated
        /// passes false.
        /// </summary>
        public bool AddLayer(bool withCall)
        {
            if (!OnStartLayerChange(null))
                return false;

            var layer = DataService.Instance.AddProgramLayer(Program);
            var layerParams = new[]
            {
                LayerParam.Red, LayerParam.Green, LayerParam.Blue, LayerParam.Red2, LayerParam.Green2,
                LayerParam.Blue2, LayerParam.Emphasis
            };

            _layerTransmitThrottler.SendNull();
            _layerTransmitThrottler.SendResetLayer(layer);

            foreach (var layerParam in layerParams)
            {
                _layerTransmitThrottler.SendEditLayer(layer, layerParam);
            }

            if (withCall)
                CallLayers();

            return true;
        }

        /// <summary>
        /// Closes the layer editor before the layer is removed, then refreshes all elements and
        /// calls the remaining layers.
        /// </summary>
        public void RemoveLayer(LayerElement layerElement)
        {
            if (!OnStartLayerChange(null))
                return;

            RemoveLayerEditor();
            DataService.Instance.RemoveProgramLayer(Program, layerElement.Layer);
            OnProgramUpdated();
            _layersDebugElement?.OnProgramUpdated();

            CallLayers();
        }

        /// <summary>
        /// Copy-on-write for a saved layer: the data service creates a copy, and the element and
        /// its open editor are refreshed to show it. The copy is announced as null, then a copy
        /// message with the old Id, then a call. The result is false only when the copy fails; a
        /// null element or an unsaved layer returns true with no work.
        /// </summary>
        public bool OnStartLayerChange(LayerElement layerElement)
        {
            var layer = layerElement?.Layer;
            if (layer != null && layer.State == LayerState.Saved)
            {
                var layerId = layer.Id;
                layer = DataService.Instance.CopyProgramLayer(Program, layer);
                if (layer == null)
                {
                    SelmerelNavigation.Current.DisplayAlert("Unable to create layer copy");
                    return false;
                }

                layerElement.OnProgramUpdated();

                var layerEditor = FindLayerEditor();
                if (layerEditor != null && layerEditor.LayerElement == layerElement)
                {
                    layerEditor.OnProgramUpdated();
                }

                _layerTransmitThrottler.SendNull();
                _layerTransmitThrottler.SendCopyLayer(layer, layerId);

                CallLayers();
            }

            return true;
        }

        /// <summary>
        /// Expects a layer that is no longer saved, meaning OnStartLayerChange ran first. The edit
        /// is transmitted at once, and saving is throttled per layer Id.
        /// </summary>
        public void OnLayerChanged(ILayer layer, LayerParam parameter)
        {
            if (layer.State == LayerState.Saved)
                Debugger.Break();

            _effectGroupSelectorElement.UpdateLayerIcon();
            _layerTransmitThrottler.SendEditLayer(layer, parameter);

            LayersBroadcastStarter.StartAutomaticAfterOneMinute();
            _layersDebugElement?.UpdateWithLayer(layer);

            _layerSaveThrottler.Send(layer.Id);
        }

        /// <summary>
        /// Toggles Blackout after the copy-on-write check and reports the change with
        /// LayerParam.None.
        /// </summary>
        public void HighlightLayer(LayerElement layerElement)
        {
            if (!OnStartLayerChange(layerElement))
                return;

            var layer = layerElement.Layer;
            layer.Blackout = !layer.Blackout;

            OnLayerChanged(layer, LayerParam.None);
        }

        public void HighlightAllLayers()
        {
        }

        public void DebugLayer(LayerElement layerElement)
        {
            SelmerelNavigation.Current.CreateActionSheet().SetTitle("debug layer")
                .AddCancel("Cancel", () => { })
                .AddItem("copy -> one-pixel", () => DebugLayerCopyOnePixel(layerElement))
                .AddItem("copy", () => DebugLayerCopy(layerElement))
                .AddItem("one-pixel", () => DebugLayerOnePixel(layerElement)).Display();
        }

        /// <summary>
        /// Copies the layer if it is saved, then toggles bit 1 of Direction and reports it.
        /// </summary>
        private async void DebugLayerCopyOnePixel(LayerElement layerElement)
        {
            OnStartLayerChange(layerElement);
            var direction = BitUtils.ToggleBit(layerElement.Layer.Direction, 1);
            layerElement.Layer.Direction = direction;
            OnLayerChanged(layerElement.Layer, LayerParam.Direction);
        }
        private async void DebugLayerCopy(LayerElement layerElement)
        {
            OnStartLayerChange(layerElement);
        }
        /// <summary>
        /// Toggles bit 1 of Direction without the copy-on-write step.
        /// </summary>
        private async void DebugLayerOnePixel(LayerElement layerElement)
        {
            var direction = BitUtils.ToggleBit(layerElement.Layer.Direction, 1);
            layerElement.Layer.Direction = direction;
            OnLayerChanged(layerElement.Layer, LayerParam.Direction);
        }

        /// <summary>
        /// Returns the first layer editor element; ToggleEditor keeps at most one in the list.
        /// </summary>
        public LayerEditorElement FindLayerEditor()
        {
            return _elements.FirstOrDefault(e => e is LayerEditorElement) as LayerEditorElement;
        }

        public LayerGeometryEditorElement FindLayerGeometryEditor(ILayer layer)
        {
            return _elements.FirstOrDefault(e => e is LayerGeometryEditorElement element && element.LayerElement.Layer == layer) as LayerGeometryEditorElement;
        }

        /// <summary>
        /// The editor leaves _elements before OnRemove, so it gets no further program updates.
        /// </summary>
        private void RemoveLayerEditor()
        {
            var layerEditor = FindLayerEditor();
            if (layerEditor == null)
                return;
            _elements.Remove(layerEditor);
            layerEditor.OnRemove();
        }

        /// <summary>
        /// A request to enable is reduced to false unless the tab has appeared and EffectId is 999.
        /// A request to disable always passes through.
        /// </summary>
        private void SetLayersBroadcastingWarning(bool enabled)
        {
            if (enabled)
                enabled = _isAppeared && Program.EffectId == 999;

            LayersBroadcastStarter.SetWarning(enabled);
        }

        /// <summary>
        /// Saves the program as the last program before the call-layers message is queued.
        /// </summary>
        private void CallLayers()
        {
            DataService.Instance.SaveLastProgram(Program);
            _layerTransmitThrottler.SendCallLayers();
        }
        /// <summary>
        /// Row heights set here are the values ScrollToControl sums.
        /// </summary>
        public void UpdateHeight(int index, double height)
        {
            _elementGrid.RowDefinitions[index].Height = height;
        }

        /// <summary>
        /// Adds the view to the main grid and raises it above the scroll view.
        /// </summary>
        public void AddView(View view)
        {
            _mainlayout.Children.Add(view);
            _mainlayout.RaiseChild(view);
        }

        double IEditor.Height => Height;

        /// <summary>
        /// Forwards the touch to every ColorWheelView below this tab, using a list taken before
        /// forwarding.
        /// </summary>
        public void GlobalTouchHandler(TouchActionType type, double x, double y) => Descendants().OfType<ColorWheelView>().ToList().ForEach(w => w.GlobalTouchHandler(type, x, y));
    }
}
