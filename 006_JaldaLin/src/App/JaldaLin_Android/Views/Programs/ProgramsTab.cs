/*
 * Hosts the program tile grid inside a tab and drives its toolbar: add opens the add-program page
 * and makes the grid wait for a position, edit shows a menu of tile and page commands, and accept
 * ends arrange mode. Toolbar visibility follows the grid's arrange and waiting states, and the
 * grid reports add-mode changes back through a callback. Layout changes replace the grid with a
 * new instance, and the other public methods forward reloads, redraws and TapSync changes to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JaldaLin.Core;
using JaldaLin.Extensions;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ProgramsTab : BaseTab
    {
        /// <summary>
        /// Exposes the grid's wait state so callers can tell whether a new program still awaits
        /// placement.
        /// </summary>
        public bool WaitNewItemsPosition => _programsView.WaitNewItemsPosition;

        #region Layout

        private ProgramCarouselTileGrid _programsView;

        private readonly ToolbarButton _addButton;
        private readonly ToolbarButton _editButton;
        private readonly ToolbarButton _acceptButton;

        private Grid _layout;

        #endregion

        public ProgramsTab()
        {
            _addButton = new ToolbarButton("toolbar_ic_action_new.png");
            _addButton.Clicked += AddHandler;

            _editButton = new ToolbarButton("toolbar_ic_action_edit.png");
            _editButton.Clicked += EditHandler;

            _acceptButton = new ToolbarButton("toolbar_ic_action_accept.png");
            _acceptButton.Clicked += AcceptHandler;

            _layout = new Grid();
            Content = _layout;

            // The grid is built after the layout exists, since ResetLayout adds it to the layout.
            ResetLayout();
        }


        /// <summary>
        /// ui layout has been changed!
        /// </summary>
        public void UpdateLayout()
        {
            // The old grid is removed and a new one built so it picks up the changed layout, then
            // it is told it appeared so its data and scene tiles render.
            _layout.Children.Remove(_programsView);
            ResetLayout();
            _programsView.OnAppeared();
        }

        public void HideTileGrid()
        {
            _programsView.IsVisible = false;
        }

        public void ResetLayout()
        {
            // Add-mode changes from the grid update the toolbar and the core page banner.
            _programsView = new ProgramCarouselTileGrid {AddModeChanged = () =>
            {
                UpdateToolbarButtons();
                App.Current.CorePage.UpdateBanner();
            }};
            _layout.Children.Add(_programsView);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            _programsView.OnAppeared();
            UpdateToolbarButtons();

            // A connected controller gets the launcher hint; otherwise the connection hint is
            // shown.
            if (AppControllerService.IsConnected)
            {
                App.Current.CorePage.ShowHint(Hints.HINT_LAUNCHER, null);
            }
            else
            {
                App.Current.CorePage.ShowConnectionHint();
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            _programsView.OnDisappearing();
        }

        public override IEnumerable<SelmerelImageButton> GetToolbarButtons()
        {
            return new []
            {
                _addButton, _editButton, _acceptButton
            };
        }

        private void UpdateToolbarButtons()
        {
            // Add and edit are hidden while arranging or while a new program waits for placement;
            // accept shows only while arranging.
            var isVisible = !_programsView.ArrangeMode && !_programsView.WaitNewItemsPosition;
            _addButton.IsVisible = _editButton.IsVisible = isVisible;

            _acceptButton.IsVisible = _programsView.ArrangeMode;
        }

        #region Handlers

        private void AcceptHandler()
        {
            App.Current.OnImportantChanges();
            _programsView.EndArrangeMode();
            UpdateToolbarButtons();
        }

        private void EditHandler()
        {
            var selectedTiles = _programsView.SelectedItems.ToList();
            var selectedTilesCount = selectedTiles.Count;

            var selectedProgram = selectedTiles.FirstOrDefault();
            var selectedName = selectedProgram?.Name ?? string.Empty;
            // A single selection titles the menu with its localized name; none or several use the
            // generic edit title.
            var title = selectedTilesCount == 1 ? Localization.Localize(selectedName) : Localization.Current.grid_edit;

            var basicCommands = new List<ActionCommand>();

            // One selected tile can be renamed when Normal or Scene, scene-edited when Scene, and
            // removed; several can only be removed together; with none only page and arrange
            // commands appear.
            if (selectedTilesCount == 1)
            {
                if (selectedProgram.FunctionType == ProgramFunction.Normal || selectedProgram.FunctionType == ProgramFunction.Scene)
                {
                    basicCommands.Add(new ActionCommand(Localization.Current.grid_edit_tile, () => EditProgram(selectedProgram)));
                }

                if (selectedProgram.FunctionType == ProgramFunction.Scene)
                {
                    basicCommands.Add(new ActionCommand(Localization.Current.program_scene_edit, () =>
                    {
                        App.Current.CorePage.StartSceneEditing(selectedProgram);
                        // The toolbar is updated after scene editing starts so the buttons match
                        // the grid's new state.
                        UpdateToolbarButtons();
                    }));
                }

                basicCommands.Add(new ActionCommand(Localization.Current.grid_remove_tile, RemoveSelectedTiles));
            }
            else if (selectedTilesCount > 1)
            {
                basicCommands.Add(new ActionCommand(Localization.Current.grid_remove_selected_tiles, RemoveSelectedTiles));
            }

            basicCommands.Add(new ActionCommand(Localization.Current.grid_remove_page, () => _programsView.RemoveCurrentPage()));
            basicCommands.Add(new ActionCommand(Localization.Current.grid_insert_page_left, () => _programsView.AddEmptyPage(false)));
            basicCommands.Add(new ActionCommand(Localization.Current.grid_insert_page_right, () => _programsView.AddEmptyPage(true)));
            basicCommands.Add(new ActionCommand(Localization.Current.grid_arrange_tiles, () => {_programsView.ArrangeMode = true; UpdateToolbarButtons();}));

            App.CurrentPage.DisplayActionCommands(title, null, null, basicCommands.ToArray());
        }


        private void RemoveSelectedTiles()
        {
            // A scene being edited is cancelled before its tile is deleted.
            if (DataService.Instance.EditedScene != null && _programsView.SelectedItems.Contains(DataService.Instance.EditedScene))
            {
                App.Current.CorePage.CancelSceneEditing();
            }

            _programsView.RemoveSelectedTiles();
        }

        private async void EditProgram(IProgram program)
        {
            // The popup is prefilled with the localized name, so saving stores what the user saw,
            // not the raw name.
            var popup = new TextEntryPopup(limitSymbols: false)
            {
                Title = Localization.Current.grid_rename_tile,
                Text = Localization.Localize(program.Name)
            };

            var result = await popup.Show(App.CurrentPage);

            // Only OK renames; cancelling leaves the program unchanged.
            if (result != PopupResult.OK)
                return;

            program.Name = popup.Text;
            DataService.Instance.SavePrograms(new[] { program });

            App.Current.OnImportantChanges();
            // The tile is redrawn so the new name shows at once.
            _programsView.RenderItem(program);
        }

        private void AddHandler()
        {
            // Set before the add page opens, so the grid takes the new program once it exists and
            // offers it for placement.
            _programsView.WaitNewItemsPosition = true;
            SelmerelNavigation.PushAsync(new AddProgramPage());
        }

        #endregion

        public void SetAutoPositionForNewProgram()
        {
            // Ends the wait and reloads so the grid stops holding a pending program.
            _programsView.WaitNewItemsPosition = false;
            ReloadData();
        }

        public override void ReloadData()
        {
            _programsView.ReloadData();
        }

        public void RefreshProgram(IProgram program)
        {
            _programsView.RenderItem(program);
        }

        /// <summary>
        ///     debug button
        /// </summary>
        private void DebugHandler()
        {
            var currentPage = App.CurrentPage;
            var cancel = new CancelCommand("Cancel", () => { });

            currentPage.DisplayActionSheetCommands("layers", cancel, null,
                new ActionCommand("send crc", SendLayersCrc));
        }

        private async void SendLayersCrc()
        {
            var payload = LayersCommander.GetLayersCrcPayload();
            // A null payload means no layers are used, so only an alert is shown and nothing is
            // sent.
            if (payload == null)
            {
                App.CurrentPage.DisplayAlert("app has no used layers");
                return;
            }

            // The command is sent only after the alert task completes.
            await App.CurrentPage.DisplayAlert("crc16=" + payload);

            // Sent with no target, carrying the payload as parameter 693.
            var cmd = new BoxCommand {IsNoTargetCommand = true};
            cmd.AddParam(693, payload);
            App.Current.Service.SendCommand(cmd);
        }

        public void OnTapSyncHelperChanged()
        {
            _programsView.OnTapSyncHelperChanged();
        }

        public void ResetNewProgram()
        {
            // Drops the grid's pending new program so it is not offered for placement.
            _programsView.ResetNewItems();
        }
    }
}
