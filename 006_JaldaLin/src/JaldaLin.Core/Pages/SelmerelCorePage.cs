/*
 * Runs the app's main screen: a grid with a header, a notification banner, a five-button tab bar,
 * the current tab, an optional blackout bar, and a sidebar opened from a hamburger button. Tapping
 * a tab button sets the RadioGroup value, which calls ShowTab; ShowTab creates tab pages only on
 * first use and keeps them in _tabs by button index. The rest of the app reports events here
 * (connection changes, blackout, scene editing, layer broadcast progress), and the page passes
 * them to the current tab, the navbar and the banner. Hints are shown on request and hidden
 * through the global touch handler, which the page registers only while it is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Diagnostics;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SelmerelCorePage : SelmerelBasePage, IGlobalTouchHandler
    {
        /// <summary>
        /// Index of the tab being shown, or -1 before the first ShowTab call. ShowTab sets it
        /// before a new tab's page exists, so CurrentTab can be null while the index is not -1.
        /// </summary>
        private int _currentTabIndex;
        private BaseTab CurrentTab => _currentTabIndex != -1 ? _tabs[_currentTabIndex] : null;

        /// <summary>
        /// Slot 3 holds the tab created for button 3, which ShowTab creates as an EditorTab; this
        /// is null until that tab has been opened once.
        /// </summary>
        public ProgramEntity EditorProgram => (_tabs[3] as IEditor)?.Program as ProgramEntity;

        private readonly Grid _layout;
        
        private readonly CoreNavbar _navbar;
        private readonly ToolbarButton _broadcastStartButton;
        private readonly ToolbarButton _broadcastStopButton;
        /// <summary>
        /// _broadcastingWarning and _broadcastingLayers are the only inputs to RefreshNavbar, which
        /// sets the navbar mode and the start and stop buttons from them.
        /// </summary>
        private bool _broadcastingWarning;
        private bool _broadcastingLayers;
        
        private readonly SelmerelSidebar _sidebar;        
        private readonly Hamburger _hamburger;
        private readonly CoreBanner _banner;

        private readonly Grid _buttonsGrid;
        private readonly RadioGroup<int, SelmerelImageButton> _buttons;        

        private readonly SelmerelImageButton _lightsButton;
        private readonly SelmerelImageButton _editorButton;
        /// <summary>
        /// One slot per tab button, filled on demand by ShowTab, so any slot can still be null.
        /// </summary>
        private readonly BaseTab[] _tabs;

        /// <summary>
        /// Hints currently on screen. GlobalTouchHandler hides and removes them, and ShowHint
        /// checks it to avoid showing the same text twice.
        /// </summary>
        private readonly List<HintView> _activeHints = new List<HintView>();
        /// <summary>
        /// True only between a successful touch-handler registration in OnAppearing and
        /// OnDisappearing, so hints never show while touches cannot dismiss them.
        /// </summary>
        private bool _hintsEnabled;
        /// <summary>
        /// Created only while blackout is active and set back to null when the bar is removed, so
        /// at most one bar is ever in the layout.
        /// </summary>
        private BlackoutBanner _blackout;
        /// <summary>
        /// The last hint passed to Show; OnAppearing raises it above the other children if it is
        /// still showing.
        /// </summary>
        private HintView _hint;
        /// <summary>
        /// Name of a box to take control of on the first appearance; OnAppearing clears it after
        /// one use.
        /// </summary>
        private string _runtimeBoxName;

        public SelmerelCorePage(string runtimeBoxName)
        {
            // -1 makes the first ShowTab call skip the code that tears down a previous tab.
            _currentTabIndex = -1;
            _runtimeBoxName = runtimeBoxName;
            
            // Rows: 0 header, 1 header height except on iOS, 2 banner, 3 tab content, 4 blackout
            // bar, 5 header height only on iOS. The tab buttons go in row 1 or row 5, so they sit
            // at the top except on iOS, where they sit at the bottom.
            _layout = new Grid { RowSpacing = 0, BackgroundColor = Color.Black };
            _layout.RowDefinitions.Add(new RowDefinition { Height = App.Sizes.Header });
            _layout.RowDefinitions.Add(new RowDefinition { Height = Device.RuntimePlatform == Device.iOS ? 0 : App.Sizes.Header });
            _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _layout.RowDefinitions.Add(new RowDefinition { Height = Device.RuntimePlatform == Device.iOS ? App.Sizes.Header : 0 });
            
            _banner = new CoreBanner();
            _layout.Children.Add(_banner, 0, 2);
            
            _navbar = new CoreNavbar();
            _broadcastStartButton = new ToolbarButton("ic_action_refresh.png");
            _broadcastStopButton = new ToolbarButton("ic_action_cancel.png");
            _navbar.AddAppToolbarButtons(_broadcastStartButton, _broadcastStopButton);
            _navbar.Clicked += NavbarClickedHandler;
            _broadcastStartButton.Clicked += StartLayersBroadcast;
            _broadcastStopButton.Clicked += StopLayersBroadcast;
            // The navbar, sidebar and hamburger are added without a row, so Grid places them in
            // row 0 and later children draw over earlier ones there.
            _layout.Children.Add(_navbar);

            _sidebar = new SelmerelSidebar(_layout);
            _layout.Children.Add(_sidebar);
            _hamburger = new Hamburger { HorizontalOptions = LayoutOptions.End };
            _layout.Children.Add(_hamburger);

            _buttonsGrid = new Grid { ColumnSpacing = 1, HeightRequest = App.Sizes.StandardHeight, BackgroundColor = App.Colors.DarkGrayColor };
            _buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            _buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            _buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            _buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            _buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // Row 5 on iOS and row 1 elsewhere; the other of those two rows has height 0 on that
            // platform.
            _layout.Children.Add(_buttonsGrid, 0, Device.RuntimePlatform == Device.iOS ? 5 : 1);

            _lightsButton = new SelmerelImageButton { HorizontalOptions = LayoutOptions.FillAndExpand, Source = ResourceHelper.GetImageSource("ic_action_lights_list_offline.png") };
            _buttonsGrid.Children.Add(_lightsButton);

            var triggersButton = new SelmerelImageButton { HorizontalOptions = LayoutOptions.FillAndExpand, Source = ResourceHelper.GetImageSource("ab_device_access_location_found.png") };
            _buttonsGrid.Children.Add(triggersButton, 1, 0);

            var targetsButton = new SelmerelImageButton { HorizontalOptions = LayoutOptions.FillAndExpand, Source = ResourceHelper.GetImageSource("ic_action_view_as_grid.png") };
            _buttonsGrid.Children.Add(targetsButton, 2, 0);

            _editorButton = new SelmerelImageButton { HorizontalOptions = LayoutOptions.FillAndExpand, Source = ResourceHelper.GetImageSource("ic_action_editor_new.png") };
            _buttonsGrid.Children.Add(_editorButton, 3, 0);

            var brightnessButton = new SelmerelImageButton { HorizontalOptions = LayoutOptions.FillAndExpand, Source = ResourceHelper.GetImageSource("ic_action_brightness_high.png") };
            _buttonsGrid.Children.Add(brightnessButton, 4, 0);

            Content = _layout;

            // Keys match the _tabs indexes and the cases in ShowTab: 0 lights, 1 targets, 2
            // programs, 3 editor, 4 brightness.
            _buttons = new RadioGroup<int, SelmerelImageButton>()
            {
                Buttons = new Dictionary<int, SelmerelImageButton>
                {
                    { 0, _lightsButton },
                    { 1, triggersButton },
                    { 2, targetsButton },
                    { 3, _editorButton },
                    { 4, brightnessButton }
                }
            };
            _buttons.ValueChanged += ButtonsValueChangedHandler;
            // Only the array is allocated here; no tab page exists until ShowTab first runs for
            // its index.
            _tabs = new BaseTab[5];

            NavigationPage.SetHasNavigationBar(this, false);
            _hamburger.Command = new Command(SwitchSidebar);
            _sidebar.ShowHideSidebarAction = SidebarAnimatingAction;
            _layout.BindingContext = this;
            // Both broadcast flags are still false here, so this hides the start and stop buttons
            // and the progress display and shows no hints.
            RefreshNavbar();
            CreateReportButton(button =>
            {
                // The report button starts in row 0 and spans five rows; ShowTab and SwitchSidebar
                // raise it again after adding other children so it stays on top.
                _layout.Children.Add(button, 0, 0);
                Grid.SetRowSpan(button, 5);
            });
        }

        /// <summary>
        /// Passes the call to the programs and targets tabs if they have been created; tabs not yet
        /// opened are skipped by the null-conditional calls.
        /// </summary>
        public void UpdateLayout()
        {
            var programsTab = _tabs[2] as ProgramsTab;
            programsTab?.UpdateLayout();
            var triggersTab = _tabs[1] as TargetsTab;
            triggersTab?.UpdateLayout();
        }

        public void HideTileGrid()
        {
            var programsTab = _tabs[2] as ProgramsTab;
            programsTab?.HideTileGrid();
            var triggersTab = _tabs[1] as TargetsTab;
            triggersTab?.HideTileGrid();
        }

        /// <summary>
        /// Adds or removes the row 4 blackout bar to match Blackout.IsActive. The null checks mean
        /// repeated calls with the same state change nothing. It then reloads the lights tab if it
        /// is showing and recomputes the banner, which also depends on blackout.
        /// </summary>
        public void RefreshBlackoutBar()
        {
            if (Blackout.IsActive)
            {
                if (_blackout == null)
                {
                    _blackout = new BlackoutBanner();
                    _layout.Children.Add(_blackout, 0, 4);
                }
            }
            else
            {
                if (_blackout != null)
                {
                    _layout.Children.Remove(_blackout);
                    _blackout = null;
                }
            }

            (CurrentTab as LightsTab)?.ReloadData();
            UpdateBanner();
        }

        /// <summary>
        /// Casts slot 2 without a null check, so the programs tab must already exist when this is
        /// called; the same holds for slot 1 in SetAutoPositionForNewTarget.
        /// </summary>
        public void ResetNewProgram()
        {
            (_tabs[2] as ProgramsTab).ResetNewProgram();
        }

        public void SetAutoPositionForNewProgram()
        {
            (_tabs[2] as ProgramsTab).SetAutoPositionForNewProgram();
        }

        public void SetAutoPositionForNewTarget()
        {
            (_tabs[1] as TargetsTab).SetAutoPositionForNewTarget();
        }

        /// <summary>
        /// Recording the scene in DataService before refreshing lets the programs tab and
        /// UpdateBanner read the new edit state.
        /// </summary>
        public void StartSceneEditing(IProgram program)
        {
            DataService.Instance.EditedScene = program;
            (CurrentTab as ProgramsTab)?.RefreshProgram(program);
            UpdateBanner();
        }

        public void CancelSceneEditing()
        {
            if (DataService.Instance.EditedScene == null)
                return;
            (CurrentTab as ProgramsTab)?.RefreshProgram(DataService.Instance.EditedScene);
            DataService.Instance.EditedScene = null;
            UpdateBanner();
        }

        /// <summary>
        /// Later checks override earlier ones, so priority from lowest is None, SceneEdit, Blackout
        /// (only on the lights tab), then position selection on the programs or targets tab.
        /// Example: while a scene is being edited and the programs tab is waiting for a position,
        /// the state ends as ProgramPositionSelection.
        /// </summary>
        public void UpdateBanner()
        {
            var state = CoreBanner.States.None;
            if (DataService.Instance.EditedScene != null)
                state = CoreBanner.States.SceneEdit;
            if (CurrentTab is LightsTab && Blackout.IsActive)
                state = CoreBanner.States.Blackout;
            switch (CurrentTab)
            {
                case ProgramsTab tab:
                    if (tab.WaitNewItemsPosition)
                        state = CoreBanner.States.ProgramPositionSelection;
                    break;
                case TargetsTab tab:
                    if (tab.WaitNewItemsPosition)
                        state = CoreBanner.States.TargetPositionSelection;
                    break;
            }

            // Visibility changes only when the state moves to or from None, judged against the
            // banner's state before UpdateWithState. Changes between two non-None states leave it
            // visible.
            if (state == CoreBanner.States.None && _banner.State != CoreBanner.States.None)
                _banner.IsVisible = false;
            else if (state != CoreBanner.States.None && _banner.State == CoreBanner.States.None)
                _banner.IsVisible = true;
            _banner.UpdateWithState(state);
        }

        /// <summary>
        /// A touch on an active hint (the first one IsHintTouch accepts) goes to that hint alone,
        /// which leaves the list only if TryHide returns true. A touch anywhere else hides and
        /// clears every active hint.
        /// </summary>
        public void GlobalTouchHandler(Point point)
        {
            var readyToHide = _activeHints.FirstOrDefault(x => x.IsHintTouch(point, true));
            if (readyToHide != null)
            {
                if (readyToHide.TryHide(point))
                    _activeHints.Remove(readyToHide);
            }
            else
            {
                foreach (var hintView in _activeHints)
                    hintView.Hide();
                _activeHints.Clear();
            }
        }

        /// <summary>
        /// Returns without showing anything while the sidebar is open, while hints are disabled, if
        /// this hint key was already used, or if a hint with the same text is on screen. The key is
        /// marked used only if Show reports true, so a hint that returns false can be shown again
        /// later.
        /// </summary>
        public async void ShowHint(Hints hintKey, View anchor = null)
        {
            if (_sidebar.IsVisible)
                return;
            if (!_hintsEnabled)
                return;
            if (HintHelper.UsedHints[hintKey])
                return;
            var text = HintHelper.HintToString(hintKey);
            if (_activeHints.Any(x => x.Text == text))
                return;
            HintHelper.UsedHints[hintKey] = await ShowHintView(text, anchor);
        }

        private async Task<bool> ShowHintView(string text, View anchor = null)
        {
            // The view joins _activeHints before the 300 ms delay, so a second request with the
            // same text during the delay is rejected by the duplicate check in ShowHint.
            var hintView = new HintView(anchor) { Text = text };
            _activeHints.Add(hintView);
            await Task.Delay(300);
            _hint = hintView;
            return await _hint.Show();
        }

        private void NavbarClickedHandler()
        {
        }

        private void StartLayersBroadcast()
        {
            LayersBroadcastStarter.StartNow();
        }

        private void StopLayersBroadcast()
        {
            LayersBroadcastStarter.Stop();
        }

        /// <summary>
        /// The warning flag alone shows the start button and calls ShowLayersHints from
        /// RefreshNavbar, unless a broadcast is already running.
        /// </summary>
        public void SetLayersBroadcastingWarning(bool enabled)
        {
            _broadcastingWarning = enabled;
            RefreshNavbar();
        }

        public void OnLayersBroadcastStart()
        {
            _broadcastingLayers = true;
            // Progress is reset before the navbar switches to progress mode, so it starts empty.
            _navbar.Progress = 0;
            RefreshNavbar();
        }

        public void OnLayersBroadcastProgress(int percent, string info)
        {
            // Converts a 0–100 percent value to a 0–1 fraction; for example, 45 becomes 0.45.
            _navbar.Progress = 0.01 *  percent;
        }

        public void OnLayersBroadcastFinish(LayersBroadcastResult result)
        {
            try
            {
                _broadcastingLayers = false;
                RefreshNavbar();
            }
            catch (Exception e)
            {
                Tiamat.ShitHappens(e);
            }
        }

        /// <summary>
        /// Navbar modes: no flags shows neither button; warning only shows the start button and the
        /// layer hints; broadcasting (with or without the warning) shows progress and the stop
        /// button. Advanced mode is on whenever either flag is set.
        /// </summary>
        private void RefreshNavbar()
        {
            _navbar.ShowAdvanced = _broadcastingWarning || _broadcastingLayers;
            _navbar.ShowProgress = _broadcastingLayers;
            _broadcastStartButton.IsVisible = _broadcastingWarning && !_broadcastingLayers;
            _broadcastStopButton.IsVisible = _broadcastingLayers;
            if (_broadcastingWarning && !_broadcastingLayers)
            {
                ShowLayersHints(true);
            }
        }

        /// <summary>
        /// forced skips the talkback and firmware checks and shows both of those hints. The 5_7_205
        /// firmware hint depends only on its own check, whatever forced is. Each call still passes
        /// through ShowHint's guards, so used or duplicate hints are skipped.
        /// </summary>
        public void ShowLayersHints(bool fromEditor = false, bool forced = false)
        {
            if (forced || !TalkbackStatus.IsEnabled)
            {
                ShowHint(Hints.HINT_LAYERS_TALKBACK);
            }

            if (forced || !DataService.Instance.AreAllLightsSupportLayers())
            {
                ShowHint(Hints.HINT_LAYERS_FIRMWARE);
            }

            if (fromEditor)
            {
                ShowHint(Hints.HINT_LAYERS_REFRESH);
            }

            if (DataService.Instance.CheckExistSpotLightsWithFirmware_5_7_205())
            {
                ShowHint(Hints.HINT_LAYERS_FIRMWARE_5_7_205);
            }
        }

        /// <summary>
        /// A tap-sync tile shows only the tap-sync hint and returns early. Otherwise the editor
        /// hint, pointed at the editor button, is shown only for the first tile.
        /// </summary>
        public void ShowTapTileHint(bool isFirstTile, bool isTapSync = false)
        {
            if (isTapSync)
            {
                ShowHint(Hints.HINT_TAPSYNC);
                return;
            }

            if (isFirstTile)
            {
                ShowHint(Hints.HINT_USE_EDITOR, _editorButton);
            }
        }

        public void ShowConnectionHint()
        {
            ShowHint(Hints.HINT_CONNECT_ASTERABOX, _hamburger);
        }

        public void StartBluetoothDiscovery()
        {
            ShowSidebar();
            _sidebar.StartDiscovery();
        }

        /// <summary>
        /// Taps are ignored while the hamburger is animating so show and hide cannot overlap. After
        /// showing, the report button is raised again so the sidebar does not cover it.
        /// </summary>
        private void SwitchSidebar()
        {
            if (_hamburger.IsAnimating())
                return;
            if (!_sidebar.IsVisible)
            {
                ShowSidebar();
                RaiseReportButton(_layout);
            }
            else
            {
                HideSidebar();
            }
        }

        /// <summary>
        /// The sidebar opens only after the storage permission check completes.
        /// </summary>
        public async void ShowSidebar()
        {
            await PermissionChecker.CheckStoragePermission();
            _sidebar.Show();
        }
        public void HideSidebar()
        {
            _sidebar.Hide();
        }

        private void ButtonsValueChangedHandler(object sender, ValueChangedEventArgsT<int> e)
        {
            ShowTab(e.NewValue);
        }

        /// <summary>
        /// Setting the RadioGroup value is how tabs are switched in code; ShowTab then runs through
        /// ValueChanged and ignores a request for the tab already shown.
        /// </summary>
        public void ShowProgramsTab()
        {
            _buttons.Value = 2;
        }

        public void ShowEditorTab()
        {
            _buttons.Value = 3;
        }

        public void ShowLightsTab()
        {
            _buttons.Value = 0;
        }

        /// <summary>
        /// Tabs not yet created are skipped, so only opened tabs reload. The editor tab is then
        /// told its program may have changed.
        /// </summary>
        public void ReloadData()
        {
            foreach (var item in _tabs)
                item?.ReloadData();
            _sidebar.Refresh();
            OnProgramForEditorChanged();
        }

        /// <summary>
        /// Hides the old tab and calls its OnDisappearing. Leaving the lights tab also clears
        /// LightIdentifyHelper. A tab opened for the first time is created after a 100 ms busy
        /// delay, put in row 3 and stored in _tabs, and its toolbar buttons are registered with the
        /// navbar. The tab is then shown and its toolbar activated. Any exception goes to
        /// Tiamat.ShitHappens together with nix.
        /// </summary>
        private async void ShowTab(int index)
        {
            var nix = new Nix();
            try
            {
                nix.X($"_currentTabIndex:{_currentTabIndex}");
                if (_currentTabIndex == index)
                    return;
                if (_currentTabIndex > -1)
                {
                    var oldTab = CurrentTab;
                    if (oldTab != null)
                    {
                        nix.X();
                        oldTab.IsVisible = false;
                        nix.X();
                        oldTab.OnDisappearing();
                    }
                    if (_currentTabIndex == 0)
                    {
                        nix.X();
                        LightIdentifyHelper.ClearLights();
                    }
                }
                nix.X();
                // The index is set before the await below, so a ShowTab call for another tab
                // during the delay sees this index as current.
                _currentTabIndex = index;
                var tab = CurrentTab;
                // Same as testing tab; null means the page for this index has not been created
                // yet.
                if (CurrentTab == null)
                {
                    nix.X();
                    App.Current.IsBusy = true;
                    await Task.Delay(100);
                    switch (index)
                    {
                        case 0:
                            tab = new LightsTab();
                            break;
                        case 1:
                            tab = new TargetsTab();
                            break;
                        case 2:
                            tab = new ProgramsTab();
                            break;
                        case 3:
                            tab = new EditorTab();
                            break;
                        case 4:
                            tab = new BrightnessTab();
                            break;
                        default:
                            // Only indexes 0 to 4 have tabs; any other value throws and ends in
                            // the catch block.
                            throw new Exception();
                    }

                    nix.X();
                    Grid.SetRow(tab, 3);
                    nix.X();
                    _layout.Children.Add(tab);
                    nix.X();
                    // The new tab is added last, so the buttons grid and report button are raised
                    // to stay above it in the z-order.
                    _layout.RaiseChild(_buttonsGrid);
                    nix.X();
                RaiseReportButton(_layout);
                    nix.X();
                    _tabs[index] = tab;
                    nix.X();
                    var buttons = tab.GetToolbarButtons();
                    nix.X();
                    _navbar.AddTabToolbarButtons(index, buttons);
                    nix.X();
                    App.Current.IsBusy = false;
                    // Another ShowTab call ran during the await; the new tab stays stored and
                    // registered but hidden, and that call is left in charge of what is visible.
                    if (_currentTabIndex != index)
                    {
                        tab.IsVisible = false;
                        return;
                    }
                }
                nix.X();
                tab.IsVisible = true;
                nix.X();
                _navbar.ActivateTabToolbar(_currentTabIndex);
                nix.X();
                tab.OnAppearing();
                nix.X();
                UpdateBanner();
                nix.X();
            }
            catch (Exception e)
            {
                Tiamat.ShitHappens(e, nix);
            }
        }

        /// <summary>
        /// While the sidebar hides, the hamburger is raised above the other children before its
        /// animation runs.
        /// </summary>
        private void SidebarAnimatingAction(bool isVisible)
        {
            if (!isVisible)
            {
                _layout.RaiseChild(_hamburger);
                _hamburger.RunAnimation(animToRight: true);
            }
            else
            {
                _hamburger.RunAnimation(animToRight: false);
            }
        }

        /// <summary>
        /// The lights button icon shows whether the controller service is connected; the current
        /// tab and sidebar are then told to refresh. Failures go to Tiamat.ShitHappens.
        /// </summary>
        public void OnConnectionStateChanged()
        {
            try
            {
                var name = AppControllerService.IsConnected ? "ic_action_lights_list.png" : "ic_action_lights_list_offline.png";
                _lightsButton.Source = ResourceHelper.GetImageSource(name);
                if (_currentTabIndex != -1)
                    CurrentTab?.OnServiceStateChanged();
                _sidebar?.Refresh();
            }
            catch (Exception e)
            {
                Tiamat.ShitHappens(e);
            }
        }

        /// <summary>
        /// On the first appearance no tab exists, so the Lights tab opens during blackout and the
        /// Programs tab otherwise. Later appearances only re-notify the current tab. If the native
        /// service throws while the touch handler is being registered, hints stay disabled for this
        /// visit.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            var nix = new Nix();
            try
            {
                nix.X();
                try
                {
                    DependencyService.Get<INativeService>().SetGlobalTouchHandler(this);
                    _hintsEnabled = true;
                }
                catch (Exception)
                {
                    _hintsEnabled = false;
                }
                nix.X();
                if (_currentTabIndex != -1)
                {
                    nix.X();
                    CurrentTab.OnAppearing();
                    nix.X();
                }
                else
                {
                    nix.X();
                    if (_hint != null && _hint.IsShowingHint)
                        _layout.RaiseChild(_hint);
                    nix.X();
                    if (Blackout.IsActive)
                    {
                        nix.X();
                        ShowLightsTab();
                    }
                    else
                    {
                        nix.X();
                        ShowProgramsTab();
                    }
                    nix.X();
                }
                nix.X();
                UpdateBanner();
                nix.X();
                OnConnectionStateChanged();
                nix.X();
                // A box name given to the constructor is used on the first appearance only and
                // then cleared, so later appearances run the import check instead.
                if (string.IsNullOrEmpty(_runtimeBoxName))
                {
                    nix.X();
                    Importer.CheckForImport();
                }
                else
                {
                    nix.X();
                    TakeControlOnBox(_runtimeBoxName);
                    _runtimeBoxName = null;
                }
                nix.X();
                // Done last, after tab selection, so the blackout bar and banner match the tab
                // just chosen.
                RefreshBlackoutBar();
                nix.X();
            }
            catch (Exception e)
            {
                Tiamat.ShitHappens(e, nix);
            }
        }

        /// <summary>
        /// A box that matches the last connected name reconnects directly. Any other box goes
        /// through discovery, which shows messages along the way and gives up if the service is not
        /// initialized or the box is not found. A found box is paired.
        /// </summary>
        private async void TakeControlOnBox(string name)
        {
            if (name == SelmerelPref.LastConnectedName)
            {
                AppControllerService.Connect();
                return;
            }

            try
            {
                // Exceptions from PrepareDiscovery are swallowed; IsInitialized below decides
                // whether to go on.
                AppControllerService.PrepareDiscovery();
            }
            catch (Exception)
            {
            }
            if (!AppControllerService.IsInitialized)
            {
                await App.CurrentPage.DisplayAlert(LocalizationTodo.feature_not_supported);
                return;
            }
            
            // Names that do not start with "SelmerelBox" (any case) take the esp32 path, which
            // asks the user to enable blue mode first and skips the PIN message.
            var esp32 = !name.StartsWith("SelmerelBox", StringComparison.InvariantCultureIgnoreCase);
            if (esp32)
                await App.CurrentPage.DisplayAlert(name + " is not paired. Please enable blue mode and press OK.");

            var popup = new SelmerelProgressPopup() { Message = "Discovering " + name + "..." };
            popup.Show(App.CurrentPage);
            // Waits one second after showing the popup before discovery starts; the popup is
            // closed once StartDiscovery completes.
            await Task.Delay(1000);
            await AppControllerService.StartDiscovery(name);
            popup.Close();

            var peripheral = AppControllerService.FindDiscoveredPeripheral(name);
            if (peripheral == null)
            {
                await App.CurrentPage.DisplayAlert("Unable to discover " + name + ". Please open sidebar menu and try to connect manually.");
                return;
            }

            if (!esp32)
            {
                // The PIN shown to the user is derived from the box name by PinGenerator.
                var pin = PinGenerator.Generate(name);
                await App.CurrentPage.DisplayAlert(name + " discovered. JaldaLin will try to connect it now. If asked for PIN please use " + pin);
            }
            AppControllerService.Pair(peripheral);
        }

        protected override void OnDisappearing()
        {
            try
            {
                DependencyService.Get<INativeService>().SetGlobalTouchHandler(null);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Set in finally, so hints are disabled even when unregistering throws.
                _hintsEnabled = false;
            }
            CurrentTab?.OnDisappearing();
            base.OnDisappearing();
        }

        /// <summary>
        /// Always returns true, so the system never handles back itself. On the main thread, the
        /// first press closes an open sidebar, the next returns to the programs tab, and only on
        /// the programs tab does a confirmed press end the process.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_sidebar.IsVisible)
                {
                    _sidebar.Hide();
                    return;
                }

                if (!(CurrentTab is ProgramsTab)) 
                {
                    ShowProgramsTab();
                    return;
                }
                
                if (!await App.CurrentPage.DisplayConfirmationAlert(Localization.Current.close_app_confirmation_desc))
                    return;
                var app = System.Diagnostics.Process.GetCurrentProcess();
                app.CloseMainWindow();
                app.Kill();
            });
            return true;
        }

        public void OnProgramForEditorChanged()
        {
            (_tabs[3] as EditorTab)?.OnProgramForEditorChanged();
        }

        /// <summary>
        /// Runs on the main thread because the tab's UI is updated. An exception is only logged
        /// with its message, so a failed update does not crash the app.
        /// </summary>
        public void OnLightsChanged()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    (CurrentTab as LightsTab)?.OnLightsChanged();
                }
                catch (Exception e)
                {
                    Debex.DebugWriteLine(e.Message, DebexColor.Red, "OnLightsChanged");
                }
            });
        }

        public void OnTapSyncHelperChanged()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                (CurrentTab as ProgramsTab)?.OnTapSyncHelperChanged();
            });
        }

        /// <summary>
        /// Writes the page index to SelmerelPref first, then reloads the current tab cast to
        /// ProgramsTab, with no null check.
        /// </summary>
        public void SetCurrentProgramPage(int index)
        {
            SelmerelPref.ProgramsCurrentPage = index;
            (CurrentTab as ProgramsTab).ReloadData();
        }
    }
}
