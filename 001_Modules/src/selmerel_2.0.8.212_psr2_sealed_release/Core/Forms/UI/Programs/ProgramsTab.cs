/*
 * Hosts the program tile grid and its toolbar of add, edit and accept buttons. Add and edit are
 * visible only while the grid is neither arranging nor waiting for a new item's position, and
 * accept is visible only while arranging. Add sets the wait flag and pushes AddProgramPage. Edit
 * opens an action sheet whose items depend on how many tiles are selected. Public methods let
 * other code reload the grid, re-render a tile or discard the pending program.
 */
#region

using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;

#endregion

namespace JaldaLin
{
    public class ProgramsTab : CoreTab, INavigationDataElement
    {
        #region Overrides

        #region Fields

        private ProgramCarouselTileGrid _programsView;

        #endregion

        #region Properties

        public bool WaitNewItemsPosition => _programsView.WaitNewItemsPosition;

        #endregion

        #region Constructors

        public ProgramsTab()
        {
            _addButton = new ToolbarButton("toolbar_ic_action_new.png") { };
            _addButton.Clicked += AddHandler;
            _editButton = new ToolbarButton("toolbar_ic_action_edit.png")
            {
                AutomationId = "programs_edit_button"
            };
            _editButton.Clicked += EditHandler;
            _acceptButton = new ToolbarButton("toolbar_ic_action_accept.png")
            {
                AutomationId = "programs_accept_button"
            };
            _acceptButton.Clicked += AcceptHandler;
            _layout = new Grid();
            Content = _layout;
            // The grid is created after Content is assigned. It receives this tab so it can call
            // UpdateToolbarButtons.
            ResetLayout();
        }

        private void ResetLayout()
        {
            _programsView = new ProgramCarouselTileGrid(this);
            _layout.Children_Add(_programsView);
        }

        #endregion

        #region Methods

        public override async void OnAppearing()
        {
            base.OnAppearing();
            _programsView.OnAppeared();
            UpdateToolbarButtons();
            // The hint is shown after a short delay and depends on online state: the info message
            // when online, otherwise the offline hint anchored to the hamburger button.
            await Task.Delay(100);
            if (SystemInfo.Current.IsOnline)
            {
                SelmerelNavigation.Current.ShowHint(Hint.InfoMessage);
            }
            else
            {
                SelmerelNavigation.Current.ShowHint(Hint.Offline, HintAnchors.Hamburger);
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            _programsView.OnDisappearing();
        }

        #endregion

        #region Toolbar

        public override IEnumerable<SelmerelImageButton> GetToolbarButtons()
        {
            return new ToolbarButton[] { _addButton, _editButton, _acceptButton, };
        }

        private void StartSceneEditing(IProgram program)
        {
            // The tile is re-rendered through the first ProgramsTab found in navigation, and the
            // toolbar and banner are then refreshed for the editing state.
            DataService.Instance.EditedScene = program;
            SelmerelNavigation.Current.FindFirst<ProgramsTab>()?.RefreshProgram(program);
            UpdateToolbarButtons();
            CoreBanner.Update();
        }
        #endregion

        #endregion

        #region Toolbar buttons

        private readonly ToolbarButton _addButton;
        private readonly ToolbarButton _editButton;
        private readonly ToolbarButton _acceptButton;
        private readonly Grid _layout;

        public void UpdateToolbarButtons()
        {
            var showMainButtons = !_programsView.ArrangeMode && !_programsView.WaitNewItemsPosition;
            _addButton.IsVisible = _editButton.IsVisible = showMainButtons;
            _acceptButton.IsVisible = _programsView.ArrangeMode;
        }

        private void AcceptHandler()
        {
            PassOnControl.OnImportantChanges();
            _programsView.EndArrangeMode();
            UpdateToolbarButtons();
        }

        private async void EditHandler()
        {
            var selectedPrograms = _programsView.SelectedItems.ToList();
            var count = selectedPrograms.Count;
            var program = selectedPrograms.FirstOrDefault();
            var title = program?.Name ?? string.Empty;
            // With one selection, the title is the localized program name. With none or several,
            // it is the generic edit text.
            title = count == 1 ? Localization.Localize(title) : Localization.Current.grid_edit;
            var alert = SelmerelNavigation.Current.CreateActionSheet().SetTitle(title).AddCancel();
            // With one selection, rename is offered for PGM and SCENE tiles, scene editing for
            // SCENE tiles only, and removal for any tile. With several, bulk removal is offered.
            // With none, only the page and arrange items appear.
            if (count == 1)
            {
                if (program.FunctionType == ProgramFunction.PGM || program.FunctionType == ProgramFunction.SCENE)
                {
                    alert.AddItem(Localization.Current.grid_edit_tile, () => { EditProgram(program); });
                }
                if (program.FunctionType == ProgramFunction.SCENE)
                {
                    alert.AddItem(Localization.Current.program_scene_edit, () => { StartSceneEditing(program); });
                }
                alert.AddItem(Localization.Current.grid_remove_tile, () => { RemoveSelectedTiles(); });
            }
            else if (count > 1)
            {
                alert.AddItem(Localization.Current.grid_remove_selected_tiles, () => { RemoveSelectedTiles(); });
            }
            alert.AddItem(Localization.Current.grid_remove_page, () => { _programsView.RemoveCurrentPage(); });
            alert.AddItem(Localization.Current.grid_insert_page_left, () => { _programsView.AddEmptyPage(false); });
            alert.AddItem(Localization.Current.grid_insert_page_right, () => { _programsView.AddEmptyPage(true); });
            alert.AddItem(Localization.Current.grid_arrange_tiles, () =>
            {
                _programsView.ArrangeMode = true;
                UpdateToolbarButtons();
            });
            await alert.Display();
        }

        private void RemoveSelectedTiles()
        {
            // Scene editing is cancelled before the scene being edited is deleted along with the
            // other selected tiles.
            if (DataService.Instance.EditedScene != null && 
                _programsView.SelectedItems.Contains(DataService.Instance.EditedScene))
            {
                SceneNavigation.CancelSceneEditing();
            }
            _programsView.RemoveSelectedTiles();
        }

        private async void EditProgram(IProgram program)
        {
            var popup = new TextEntryPopup(false, false)
            {
                Title = Localization.Current.grid_rename_tile,
                Text = Localization.Localize(program.Name)
            };
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            // Cancelling the popup leaves the name unchanged. On Ok, the name is saved, important
            // changes are signalled and the tile is re-rendered.
            if (result != PopupResult.Ok)
            {
                return;
            }
            program.Name = popup.Text;
            DataService.Instance.SavePrograms(new[] { program });
            PassOnControl.OnImportantChanges();
            _programsView.RenderItem(program);
        }

        private void AddHandler()
        {
            // The flag is set before pushing so that the grid's GetItems takes the pending program
            // when it reloads.
            _programsView.WaitNewItemsPosition = true;
            var page = new AddProgramPage();
            SelmerelNavigation.Current.PushAsync(page);
        }

        #endregion

        #region Public

        public void SetAutoPositionForNewProgram()
        {
            // Clears the wait flag and reloads the grid.
            _programsView.WaitNewItemsPosition = false;
            _programsView.ReloadData();
        }

        public void RefreshProgram(IProgram program)
        {
            _programsView.RenderItem(program);
        }

        public void ResetNewProgram()
        {
            _programsView.ResetNewItems();
        }

        #endregion

        #region INavigationDataElement

        public void OnMessage()
        {
            _programsView.ReloadData();
        }

        #endregion
    }
}
