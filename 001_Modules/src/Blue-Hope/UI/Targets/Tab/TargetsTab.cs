/*
 * Hosts the targets tab as a two-row grid. The lower row holds one interchangeable targets view
 * (list, tile grid or map), and the upper row holds a filter bar only when the list is shown with
 * an active filter. The chosen mode is stored in preferences, and each mode change, filter change
 * or reset goes through RebuildLayout, which tears the current view down before building the new
 * one. Toolbar handlers act on the current view by testing which interfaces it implements.
 * UpdateToolbarButtons recomputes button visibility after anything that can enter or leave arrange
 * mode or new-item placement. The view is created lazily in OnAppearing, so dropping it relies on
 * the next appearance to recreate it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// Stored view modes. Deprecated is the stored value that makes Mode fall back to the older
    /// boolean list preference.
    /// </summary>
    enum TargetsViewMode
    {
        Grid,
        List,
        Map,
        Deprecated
    }

    public class TargetsTab : CoreTab, INavigationDataElement
    {
        /// <summary>
        /// The current view. It is null until the first OnAppearing and again after DestroyLayout,
        /// and OnAppearing uses that null to decide to rebuild.
        /// </summary>
        ITargetsView _targetsView;

        readonly ToolbarButton _modeButton;
        readonly ToolbarButton _addButton;
        readonly ToolbarButton _editButton;
        readonly ToolbarButton _acceptButton;
        readonly ToolbarButton _filterButton;

        /// <summary>
        /// Row 0 (auto height) holds the filter bar when present, and row 1 (star) holds the
        /// targets view.
        /// </summary>
        Grid _layout;

        TargetFilterBar _filterBar;

        /// <summary>
        /// Resolves the stored mode. Deprecated is mapped through the older list flag (true gives
        /// List, false gives Grid), Map is demoted to List when the map feature is off, and any
        /// exception while reading preferences yields Grid. For example, a stored Map with the
        /// feature disabled returns List.
        /// </summary>
        TargetsViewMode Mode
        {
            get
            {
                try
                {
                    TargetsViewMode mode = SelmerelPref.targets_view;
                    if (mode == TargetsViewMode.Deprecated)
                    {
                        mode = SelmerelPref.targets_tem ? TargetsViewMode.List : TargetsViewMode.Grid;
                    }
                    if (!AppFeatures.Dev.Map && mode == TargetsViewMode.Map)
                    {
                        mode = TargetsViewMode.List;
                    }
                    return mode;
                }
                catch (Exception)
                {
                    return TargetsViewMode.Grid;
                }
            }
            set
            {
                // Both preferences are written so the older list flag stays consistent with the
                // newer mode value.
                SelmerelPref.targets_tem = value == TargetsViewMode.List;
                SelmerelPref.targets_view = value;
            }
        }

        /// <summary>
        /// False whenever the current view is not a grid view, including when no view exists.
        /// </summary>
        public bool WaitNewItemsPosition
        {
            get
            {
                bool result = false;
                if (_targetsView is ITargetsGridView gridView)
                {
                    result = gridView.WaitNewItemsPosition;
                }
                return result;
            }
        }

        /// <summary>
        /// Only creates the buttons and the empty two-row grid; the targets view itself is created
        /// on the first OnAppearing.
        /// </summary>
        public TargetsTab()
        {
            _filterButton = new ToolbarButton("toolbar_ic_action_filter.png");
            _filterButton.Clicked += FilterHandler;

            _addButton = new ToolbarButton("toolbar_ic_action_new.png")
            {
                AutomationId = "navbar_add"
            };
            _addButton.Clicked += AddHandler;

            _editButton = new ToolbarButton("toolbar_ic_action_edit.png")
            {
                AutomationId = "navbar_edit"
            };
            _editButton.Clicked += EditHandler;

            _acceptButton = new ToolbarButton("toolbar_ic_action_accept.png");
            _acceptButton.Clicked += AcceptHandler;

            _modeButton = new ToolbarButton("icons_list.png")
            {
                AutomationId = "navbar_mode"
            };
            _modeButton.Clicked += ModeHandler;

            _layout = new Grid
            {
                RowSpacing = 0
            };
            _layout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            _layout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });

            base.Content = _layout;
        }

        /// <summary>
        /// Only acts in List mode. A popup result other than Ok leaves the layout as is, while Ok
        /// rebuilds it so the filter bar and list reflect the new filter.
        /// </summary>
        async void FilterHandler()
        {
            if (Mode != TargetsViewMode.List)
            {
                // Filter supported in List view mode only
                return;
            }

            var popup = new TargetsFilterPopup();
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result != PopupResult.Ok)
            {
                return;
            }
            RebuildLayout();
        }

        /// <summary>
        /// Handles the filter bar's reset event: the filter is cleared, all targets are made
        /// selected again, and the layout is rebuilt.
        /// </summary>
        void ResetFilter()
        {
            DataService.Instance.TargetFilter.ResetFilter();
            DataService.Instance.EnsureAllTargetsSelected();
            RebuildLayout();
        }

        /// <summary>
        /// With the map feature on, the user picks a mode from an action sheet. Otherwise the
        /// button toggles: List goes to Grid, and any other mode goes to List.
        /// </summary>
        async void ModeHandler()
        {
            if (AppFeatures.Dev.Map)
            {
                await SelmerelNavigation.Current.CreateActionSheet()
                    .SetTitle("View mode")
                    .AddCancel()
                    .AddItem("Grid", () => SetMode(TargetsViewMode.Grid))
                    .AddItem("List", () => SetMode(TargetsViewMode.List))
                    .AddItem("Map", () => SetMode(TargetsViewMode.Map))
                    .Display();
            }
            else
            {
                var mode = TargetsViewMode.List;
                if (Mode == TargetsViewMode.List)
                {
                    mode = TargetsViewMode.Grid;
                }
                SetMode(mode);
            }
        }

        /// <summary>
        /// The mode is stored first because RebuildLayout and UpdateToolbarButtons both read Mode.
        /// </summary>
        void SetMode(TargetsViewMode mode)
        {
            Mode = mode;
            RebuildLayout();
            UpdateToolbarButtons();
        }

        void RebuildLayout()
        {
            DestroyLayout();
            BuildLayout();
        }

        /// <summary>
        /// Called before pushing another page. In List mode the view is dropped so the next
        /// OnAppearing builds a fresh one; other modes keep their view and only get OnAppeared
        /// again.
        /// </summary>
        void DestroyLayoutForListMode()
        {
            if (Mode == TargetsViewMode.List)
            {
                DestroyLayout();
            }
        }

        /// <summary>
        /// Notifies, disposes and detaches the current view, then removes the filter bar and its
        /// reset handler, so a later BuildLayout does not stack duplicate children or
        /// subscriptions. When nothing is built, each step is skipped.
        /// </summary>
        void DestroyLayout()
        {
            _targetsView?.OnDisappearing();

            if (_targetsView is IDisposable disposable)
            {
                disposable.Dispose();
            }

            if (_targetsView is View view)
            {
                _layout.Children.Remove(view);
            }

            _targetsView = null;

            if (_filterBar != null)
            {
                _filterBar.Layout.ResetClicked -= ResetFilter;
                _layout.Children.Remove(_filterBar.Layout);
                _filterBar = null;
            }
        }

        void BuildLayout()
        {
            // The filter bar appears only for a filtered list; Grid and Map never show it, even
            // when a filter is active.
            if (DataService.Instance.TargetFilter.IsFiltered && Mode == TargetsViewMode.List)
            {
                _filterBar = new TargetFilterBar(DataService.Instance.TargetFilter);
                _filterBar.Layout.ResetClicked += ResetFilter;
                _layout.Children_Add(_filterBar.Layout, 0, 0);
            }

            if (Mode == TargetsViewMode.List)
            {
                _targetsView = new TargetsListView();
                // The mode button icon is chosen per mode here, replacing the icon given in the
                // constructor.
                _modeButton.Source = ResourceHelper.GetImageSource("program_list_grid.png");
            }
            else if (Mode == TargetsViewMode.Grid)
            {
                _targetsView = new TargetCarouselTileGrid(this);
                _modeButton.Source = ResourceHelper.GetImageSource("program_list.png");
            }
            else
            {
                _targetsView = new TargetsMapView(this);
                _modeButton.Source = ResourceHelper.GetImageSource("program_list_double_grid.png");
            }

            // Each view created above must also be a Xamarin.Forms View, or this cast throws.
            View view = (View)_targetsView;
            _layout.Children_Add(view, 0, 1);

            _targetsView.OnAppeared();
        }

        /// <summary>
        /// On the first appearance, or any appearance after the view was dropped, the layout is
        /// rebuilt; otherwise the existing view is only told it appeared again.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            if (_targetsView == null)
            {
                RebuildLayout();
            }
            else
            {
                _targetsView.OnAppeared();
            }

            UpdateToolbarButtons();

            // Hint: New Target button
            SelmerelNavigation.Current.ShowHint(Hint.NewTarget, _addButton);

            // Track tab open
            Tiamat.Track(Tiamat.Events.TabTargets);
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            _targetsView?.OnDisappearing();
        }

        /// <summary>
        /// All five buttons are always returned; UpdateToolbarButtons decides which of them are
        /// visible.
        /// </summary>
        public override IEnumerable<SelmerelImageButton> GetToolbarButtons()
        {
            return new[] { _filterButton, _modeButton, _addButton, _editButton, _acceptButton };
        }

        /// <summary>
        /// Arrange mode or waiting for a new item's position hides the mode, add and edit buttons.
        /// Accept shows only in arrange mode while not waiting, and filter shows only in List mode.
        /// Add also needs either an admin-capable view or no selected map. For example, an admin
        /// view in arrange mode shows only accept, plus filter in List mode.
        /// </summary>
        public void UpdateToolbarButtons()
        {
            bool addButtonVisible = _targetsView is ITargetsAdminView || MapService.Instance.SelectedMap == null;

            bool displayAdminMode = false;
            if (_targetsView is ITargetsAdminView adminView)
            {
                displayAdminMode = adminView.ArrangeMode;
            }

            bool displayNewItemsPainting = false;
            if (_targetsView is ITargetsGridView gridView)
            {
                displayNewItemsPainting = gridView.WaitNewItemsPosition;
            }

            _modeButton.IsVisible = !(displayAdminMode || displayNewItemsPainting);

            _addButton.IsVisible = !(displayAdminMode || displayNewItemsPainting) && addButtonVisible;

            _editButton.IsVisible = !(displayAdminMode || displayNewItemsPainting);

            _acceptButton.IsVisible = displayAdminMode && !displayNewItemsPainting;

            _filterButton.IsVisible = Mode == TargetsViewMode.List;
        }

        /// <summary>
        /// Leaves arrange mode, then writes the current targets back with a Reorder update so the
        /// arranged order is stored. Finally it refreshes the toolbar so accept is hidden again.
        /// </summary>
        void AcceptHandler()
        {
            PassOnControl.OnImportantChanges();

            if (_targetsView is ITargetsAdminView adminView)
            {
                adminView.EndArrangeMode();
            }
            var targets = DataService.Instance.GetTargets();
            DataService.Instance.UpdateTargets(targets, DataService.TargetUpdateType.Reorder);

            UpdateToolbarButtons();
        }

        /// <summary>
        /// Builds an action sheet from the current view's capabilities. Map views handle editing
        /// themselves. Tile edit and remove items depend on how many targets are selected, page
        /// items need a grid view, and arrange needs an admin view. With no selection, no tile
        /// items are added.
        /// </summary>
        async void EditHandler()
        {
            if (_targetsView is TargetsMapView mapView)
            {
                // Map view does alerts internally
                mapView.TabEditHandler();
                return;
            }

            var selectedTargets = DataService.Instance.GetSelectedTargets().ToList();
            var selectedTargetsCount = selectedTargets.Count;
            var firstTarget = selectedTargets.FirstOrDefault();
            // One selected target titles the sheet with its localized name; zero or several
            // selected targets use the generic edit title.
            string title = selectedTargetsCount == 1 ? Localization.Localize(firstTarget?.Name ?? "") : Localization.Current.grid_edit;

            var alert = SelmerelNavigation.Current.CreateActionSheet().SetTitle(title)
                .AddCancel();

            if (_targetsView is ITargetsAdminView targetsAdminView)
            {
                // Single target is selected
                if (selectedTargetsCount == 1)
                {
                    alert.AddItem(Localization.Current.grid_edit_tile, () => EditTarget(firstTarget));
                    alert.AddItem(Localization.Current.grid_remove_tile, () => targetsAdminView.RemoveSelectedTargets());
                }
                // More than one target are selected
                else if (selectedTargetsCount > 1)
                {
                    alert.AddItem(Localization.Current.grid_remove_selected_tiles, () => targetsAdminView.RemoveSelectedTargets());
                }
            }

            if (_targetsView is ITargetsGridView targetsGridView)
            {
                alert.AddItem(Localization.Current.grid_remove_page, () => targetsGridView.RemoveCurrentPage());
                alert.AddItem(Localization.Current.grid_insert_page_left, () => targetsGridView.AddEmptyPage(false));
                alert.AddItem(Localization.Current.grid_insert_page_right, () => targetsGridView.AddEmptyPage(true));
            }

            if (_targetsView is ITargetsAdminView editTargetsAdminView)
            {
                // Starting arrange mode changes which buttons are visible, so the toolbar is
                // refreshed right after.
                alert.AddItem(Localization.Current.grid_arrange_tiles, () =>
               {
                   editTargetsAdminView.StartArrangeMode();
                   UpdateToolbarButtons();
               });
            }

            await alert.Display();
        }

        /// <summary>
        /// A map view with no selected map adds a map instead of a target. A grid view is flagged
        /// to wait for the new item's position, which hides most toolbar buttons until
        /// SetAutoPositionForNewTarget clears the flag.
        /// </summary>
        void AddHandler()
        {
            if (_targetsView is TargetsMapView mapView && MapService.Instance.SelectedMap == null)
            {
                mapView.AddMap();
                return;
            }

            if (_targetsView is ITargetsGridView gridView)
            {
                gridView.WaitNewItemsPosition = true;
            }

            DestroyLayoutForListMode();

            var page = new AddTargetPage(null);
            SelmerelNavigation.Current.PushAsync(page);
        }

        /// <summary>
        /// Clears the grid's wait flag and reloads the view; it expects a view to be built at this
        /// point.
        /// </summary>
        public void SetAutoPositionForNewTarget()
        {
            if (_targetsView is ITargetsGridView gridView)
            {
                gridView.WaitNewItemsPosition = false;
            }
            _targetsView.ReloadData();
        }

        /// <summary>
        /// Non-set targets are only renamed. For set targets, the talkback preference selects
        /// SetEditTalkbackPage whatever the size. Otherwise FlowSetEditPage is used when SetSize is
        /// above 1, and SyncSetPage for a size of 1 or less.
        /// </summary>
        void EditTarget(ITarget target)
        {
            // SINGLE TARGET

            if (target.Type != TargetTypes.Set)
            {
                EditTargetName(target);
                return;
            }

            // SET TARGET

            ISelmerelPage page;

            if (target.SetSize > 1)
            {
                if (SelmerelPref.talkbackplus)
                {
                    page = new SetEditTalkbackPage(target);
                }
                else
                {
                    page = new FlowSetEditPage(target);
                }
            }
            else
            {
                if (SelmerelPref.talkbackplus)
                {
                    page = new SetEditTalkbackPage(target);
                }
                else
                {
                    page = new SyncSetPage(target);
                }
            }

            DestroyLayoutForListMode();

            SelmerelNavigation.Current.PushAsync(page);
        }

        /// <summary>
        /// On Ok, the entered text becomes the name, is saved through a Reorder update, is reported
        /// as an important change and shows after the view reloads; any other result changes
        /// nothing.
        /// </summary>
        async void EditTargetName(ITarget target)
        {
            // Single target

            var popup = new TextEntryPopup(false, false)
            {
                Title = Localization.Current.grid_rename_tile,
                Text = Localization.Localize(target.Name)
            };

            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if (result != PopupResult.Ok)
            {
                return;
            }

            target.Name = popup.Text;
            DataService.Instance.UpdateTarget(target, DataService.TargetUpdateType.Reorder);
            PassOnControl.OnImportantChanges();
            _targetsView.ReloadData();
        }

        /// <summary>
        /// Incoming navigation messages only reload the current view's data.
        /// </summary>
        void INavigationDataElement.OnMessage()
        {
            _targetsView.ReloadData();
        }

        /// <summary>
        /// Touch claims are delegated only to the map view; the other views never claim global
        /// touches.
        /// </summary>
        public bool CanTouch(double x, double y)
        {
            if (_targetsView is TargetsMapView mapView)
            {
                return mapView.CanTouch(x, y);
            }
            return false;
        }

        public void GlobalTouchHandler(TouchActionType type, double x, double y)
        {
            if (_targetsView is TargetsMapView mapView)
            {
                mapView.GlobalTouchHandler(type, x, y);
            }
        }
    }
}
