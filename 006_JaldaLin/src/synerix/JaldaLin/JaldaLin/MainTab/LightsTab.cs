/*
 * Shows the lights tab: a connect or talkback hint label, a count of connected lights, and a
 * recycling ListView bound to an observable collection of light view models, plus toolbar buttons
 * for blackout, multi-light editing, filtering and an edit menu. Visibility of controls and
 * buttons is recomputed from connection state, talkback state and the current selection whenever
 * those change. Light-change notifications are throttled and are ignored while the tab is not
 * shown. Refreshes rebuild the collection from the data service's filtered, sorted lights, and
 * cell callbacks toggle selection, open single- or multi-light pages and switch identify
 * highlighting across the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldaLin.ControllerProtocol;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightsTab : BaseTab, 
        IFilteredLightsView
    {
        // UI
        private ListView _lightsView;
        private Label _lightsCountLabel;
        private Label _connectLabel;
        private Grid _layout;
        private readonly FilteredLightsViewHelper _helper;
        private readonly ToolbarButton _filterButton;
        private readonly ToolbarButton _magicWantButton;
        private readonly ToolbarButton _blackoutButton;
        private readonly ToolbarButton _discoveryButton;
        private readonly ToolbarButton _editButton;

        private bool IsConnected => AppControllerService.IsConnected;
        /// <summary>
        /// The hint shows only while connected and talkback is not enabled; when disconnected, the
        /// not-connected text is used instead.
        /// </summary>
        private bool IsTalkbackHintVisible => !TalkbackStatus.IsEnabled && IsConnected;

        // Throttler
        private bool _isActive;
        private readonly RefreshThrottler _throttler;
        private readonly LightViewModelObservableCollection _source;

        /// <summary>
        /// The helper, the collection and the throttler are created before InitControls, which
        /// binds the ListView to _source. The filter button comes from the helper rather than from
        /// a fixed icon.
        /// </summary>
        public LightsTab() : base()
        {
            _helper = new FilteredLightsViewHelper(this);
            _source = new LightViewModelObservableCollection();
            _throttler = new RefreshThrottler(this);

            App.Current.Service.TalkbackChanged += TalkbackChangedHandler;

            InitControls();

            _blackoutButton = new ToolbarButton("blackout.png");
            _blackoutButton.Clicked += BlackoutHandler;

            _magicWantButton = new ToolbarButton("toolbar_ic_fa_magic.png");
            _magicWantButton.Clicked += MagicWantWandHandler;

            _filterButton = _helper.CreateFilterButton();

            _discoveryButton = new ToolbarButton("toolbar_ic_action_refresh.png");
            _discoveryButton.Clicked += DiscoveryHandler;

            _editButton = new ToolbarButton("toolbar_ic_action_edit.png");
            _editButton.Clicked += EditHandler;
        }

        private void TalkbackChangedHandler()
        {
            RefreshControls();
        }

        private void InitControls()
        {
            _layout = new Grid
            {
                Padding = new Thickness(2),
                RowSpacing = 10,
            };

            // Rows 0 and 1 size to their content, and row 2 takes the remaining height for the
            // list.
            _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            _lightsCountLabel = new SelmerelLabel { TextColor = Color.Silver, IsVisible = false };
            _layout.Children.Add(_lightsCountLabel, 0, 1);

            var cellTemplate = new DataTemplate(() => new ViewCell
            {
                View = new LightCellView
                {
                    Margin = new Thickness(0, 1)
                }
            });

            _lightsView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemsSource = _source,
                RowHeight = 62, HasUnevenRows = true,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                ItemTemplate = cellTemplate,
                IsVisible = false
            };

            _layout.Children.Add(_lightsView, 0, 2);

            var allowsSelectionEffect = new AllowsSelectionEffect();
            _lightsView.Effects.Add(allowsSelectionEffect);

            // it's top because expandable
            _connectLabel = new SelmerelLabel
            {
                Text = Utils.Esp32OrBox(Localization.Current.not_connected_dialog_desc),
                TextColor = App.Colors.AccentColor,
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.CenterAndExpand, //try to center
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(App.Sizes.Spacing, 0, App.Sizes.Spacing, 0)
            };

            var connectLabelTouchEffect = new TouchEffect();
            connectLabelTouchEffect.Clicked += ConnectLabelClickedHandler;
            _connectLabel.Effects.Add(connectLabelTouchEffect);

            //  it's row=0 because expandable
            _layout.Children.Add(_connectLabel, 0, 0);
            // Spanning all three rows lets the centered label cover the whole tab when the list is
            // hidden.
            Grid.SetRowSpan(_connectLabel, 3);

            Content = _layout;
        }

        // Events

        public override void OnAppearing()
        {
            base.OnAppearing();
            _isActive = true;
            // The order matters: _isActive is set first so light changes are accepted, then the
            // controls and filter state follow the connection state, and discovery is started
            // through the service each time the tab appears.
            OnServiceStateChanged();
            _helper.Refresh();
            RefreshControls();
            DiscoveryHandler();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            _isActive = false;
        }

        public override IEnumerable<SelmerelImageButton> GetToolbarButtons()
        {
            return new[]
            {
                _blackoutButton,
                _magicWantButton, 
                _filterButton, 
                _discoveryButton,
                _editButton
            };
        }

        public override void OnServiceStateChanged()
        {
            RefreshControls();

            // When disconnected, the helper's filter is reset.
            if (!IsConnected)
            {
                _helper.ResetFilter();
            }
        }

        private void RefreshToolbar()
        {
            var isConnected = IsConnected;

            _blackoutButton.IsVisible = Blackout.IsConfigureVisible && isConnected;
            // The multi-light button needs two or more selected lights, no active blackout and a
            // connection; with only one light selected it stays hidden.
            _magicWantButton.IsVisible = !Blackout.IsActive && SelectedLightsCount() > 1 && isConnected;
            _filterButton.IsVisible = isConnected;
            _discoveryButton.IsVisible = false && isConnected;
            _editButton.IsVisible = isConnected;
        }

        private void RefreshControls()
        {
            RefreshToolbar();

            var isConnected = IsConnected;

            _lightsCountLabel.IsVisible = isConnected;
            _lightsView.IsVisible = isConnected;

            _connectLabel.Text = IsTalkbackHintVisible
                ? Localization.Current.lights_talkback_hint
                : Utils.Esp32OrBox(Localization.Current.not_connected_dialog_desc);

            // The label serves either as the not-connected prompt or, while connected, as the
            // talkback hint shown over the list.
            _connectLabel.IsVisible = !isConnected || IsTalkbackHintVisible;
        }

        /// <summary>
        /// Places the filter bar in grid row 1, the same cell as the count label.
        /// </summary>
        public void AddLightsFilterBarLayout(View view)
        {
            _layout.Children.Add(view, 0, 1);
        }

        public void RemoveLightsFilterBarLayout(View view)
        {
            _layout.Children.Remove(view);
        }

        // Event handlers

        private void ConnectLabelClickedHandler()
        {
            App.Current.CorePage.ShowSidebar();
        }

        private void BlackoutHandler()
        {
            Blackout.ConfigureSelectedLights();
        }

        private void MagicWantWandHandler()
        {
            MagicWand();
        }

        private void DiscoveryHandler()
        {
            DiscoverLights();
        }

        private void EditHandler()
        {
            // The select and deselect entries are always offered. The highlighting-off entry
            // appears only when some light has identify active, the rename entry only when at
            // least one light is selected, and search always comes last.
            var items = new List<ActionCommand>
            {
                new ActionCommand(LocalizationTodo.TODO("Select All"), () => { SelectLights(true); }),
                new ActionCommand(LocalizationTodo.TODO("Deselect All"), () => { SelectLights(false); }),
            };

            if (AnyLightWithIdentifyActive())
                items.Add(new ActionCommand(LocalizationTodo.TODO("Turn off Highlighting"), () => { SetIdentifyForLights(false); }));

            if (SelectedLightsCount() > 0)
                items.Add(new ActionCommand(LocalizationTodo.TODO("Macro Rename"), () => { MacroRename(); }));

            items.Add(new ActionCommand(LocalizationTodo.TODO("Search for new lights"), () => { DiscoveryHandler(); }));

            App.CurrentPage.DisplayActionCommands("", null, null, items.ToArray());
        }

        public override void ReloadData() //called when tab is selected
        {
            base.ReloadData();
            // Selecting the tab refreshes the list immediately, bypassing the throttler.
            RefreshLights();
        }

        // Throttling

        private class RefreshThrottler : GenericThrottler
        {
            private readonly LightsTab _tab;

            /// <summary>
            /// Passes 3000 to the base throttler; OnSend rebuilds the tab's list.
            /// </summary>
            public RefreshThrottler(LightsTab tab) : base(3000)
            {
                _tab = tab;
            }

            public void Send()
            {
                QueueSend();
            }

            protected override void OnSend()
            {
                _tab.RefreshLights();
            }
        }

        public void OnLightsChanged()
        {
            // Changes that arrive while the tab is hidden are dropped, not queued.
            if (!_isActive)
                return;

            _throttler.Send();
        }

        // Models and cells

        public void RefreshLights()
        {
            var lights = DataService.Instance.GetFilteredAndSortedLights();
            // The factory builds a view model bound to this tab for each light the collection
            // needs.
            _source.UpdateFromLights(lights, l => new LightCellViewModel(this, l));

            _lightsCountLabel.Text = $"{Localization.Current.lights_connected_lights}: {_source?.Count}";
            // The toolbar is refreshed because the selection count can change after the list is
            // rebuilt.
            RefreshToolbar();
            App.Current.CorePage?.UpdateBanner();
        }

        public void OnLightIconClicked(LightCellViewModelBase vm)
        {
            // Toggling one light can cross the two-light threshold of the multi-light button,
            // which is why the toolbar is refreshed.
            vm.IsSelected = !vm.IsSelected;
            RefreshToolbar();
        }

        public void OnLightIconLongPress(LightCellViewModelBase vm)
        {
            // Applies the pressed light's own selection state to every light: long-pressing a
            // selected light selects all, and long-pressing an unselected one deselects all.
            SelectLights(vm.IsSelected);
        }

        public void OnLightClicked(LightCellViewModelBase vm)
        {
            SelmerelNavigation.PushAsync(new OneLightPage(vm.Light));
        }

        public void OnLightIdentifyButtonLongPress(LightCellViewModelBase vm)
        {
            // The new state is the inverse of the pressed light's state, and it is applied to
            // every light in the list, not only the selected ones.
            bool enabled = !LightIdentifyHelper.IsIdentifyActive(vm.Light);
            SetIdentifyForLights(enabled);
        }

        private int SelectedLightsCount()
        {
            return _source.Count(x => x.IsSelected);
        }

        private void SelectLights(bool select)
        {
            foreach (var vm in _source)
                vm.IsSelected = select;

            RefreshToolbar();
            App.Current.CorePage?.UpdateBanner();
        }

        private List<ILight> GetSelectedLights()
        {
            // Returns a new list, so pages and popups receive a snapshot of the current selection.
            return _source
                .Where(x => x.IsSelected)
                .Select(x => x.Light)
                .ToList();
        }

        private bool AnyLightWithIdentifyActive()
        {
            return _source.Any(vm => vm.Light.IsIdentifyActive);
        }

        private void SetIdentifyForLights(bool enabled)
        {
            // After the identify state changes, each view model updates so the cells reflect it.
            LightIdentifyHelper.SetIdentifyForLights(_source.Select(x => x.Light), enabled);
            
            foreach (var vm in _source)
                vm.Update();
        }

        private void DiscoverLights()
        {
            App.Current.Service.DiscoverLights();
        }

        /// <summary>
        /// Renames apply to the lights selected when the popup opens, and the list is reloaded
        /// after the popup's task completes.
        /// </summary>
        private async void MacroRename()
        {
            var popup = new LightMacroChangeNamePopup(GetSelectedLights());
            await popup.Show(App.CurrentPage);
            RefreshLights();
        }

        private void MagicWand()
        {
            // Opens the multi-light page with the current selection; the toolbar offers this only
            // when two or more lights are selected.
            SelmerelNavigation.PushAsync(new MultiLightPage(GetSelectedLights()));
        }
    }
}
