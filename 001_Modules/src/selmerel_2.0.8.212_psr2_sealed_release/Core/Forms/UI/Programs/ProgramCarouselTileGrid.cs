/*
 * Shows stored programs as a paged carousel of tiles and persists tile and page changes through
 * DataService, with the current page and page count kept in preferences. Ordinary tiles select
 * themselves and run their function on tap. Flash tiles transmit on touch-down and release on
 * touch-up, and a vertical pan past half their height latches them; at most one tile stays
 * latched. Panning a strobe flash tile changes the transmitted strobe rate instead. A program
 * added from AddProgramPage is held as pending until its tile is placed, and then it is saved.
 */
#region

using System;
using Selmerel;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;

#endregion

namespace JaldaLin
{
    public class ProgramCarouselTileGrid : CarouselTileGrid<IProgram, ProgramTileView, ProgramTileGridPage>
    {
        #region Fields

        /// <summary>
        /// The owning tab, whose toolbar is refreshed whenever the wait-for-position state changes.
        /// </summary>
        private readonly ProgramsTab _tab;
        /// <summary>
        /// The pending new program taken from DataService. It is cleared once OnTileAdded saves it
        /// or ResetNewItems discards it.
        /// </summary>
        private NewProgram _newProgram;
        /// <summary>
        /// The view of the currently latched flash tile. When it is null, UnLatch falls back to
        /// looking up the view of whichever item has IsLatched set.
        /// </summary>
        private ProgramTileView _lastLatchedFlashTile;
        /// <summary>
        /// The flash tile touched down last. A second touch-down on the same tile sends a release
        /// instead of a transmit, unless the delayed release is done. CancelFadeOut also uses this
        /// tile to stop its animation.
        /// </summary>
        private ProgramTileView _lastTouchedFlashTile;
        /// <summary>
        /// Captured in TryTouchDown before the base touch handling changes latch state, and read in
        /// OnTileTouchUp.
        /// </summary>
        private bool _tileWasLatched;

        #endregion

        #region Constructors

        public ProgramCarouselTileGrid(ProgramsTab tab)
        {
            _tab = tab;
            // TapSyncHelper.Changed is a static event, so the handler defers its work to the main
            // thread before touching views.
            TapSyncHelper.Changed += TapSyncHelperChangedHandler;
        }

        #endregion

        #region Context C 'protected' methods

        protected override void OnWaitNewItemsPositionChanged()
        {
            _tab.UpdateToolbarButtons();
            CoreBanner.Update();
        }

        private void TapSyncHelperChangedHandler()
        {
            SelmerelMainThread.BeginInvokeOnMainThread(OnTapSyncHelperChanged);
        }

        /// <summary>
        /// Pages are regenerated before the base reload so that CurrentPage and PageCount match the
        /// stored pages when the tiles are laid out.
        /// </summary>
        public override void ReloadData()
        {
            GenerateProgramPages();
            base.ReloadData();
        }
        
        private void GenerateProgramPages()
        {
            var smallTiles = GridConfiguration.SmallTiles;
            var current = CurrentPage;
            var count = PageCount;
            // DataService may adjust both values through ref. Writing them back goes through the
            // property setters below, which persist them to preferences.
            DataService.Instance.GenerateProgramPages(smallTiles, ref current, ref count);
            CurrentPage = current;
            PageCount = count;
        }

        protected override GridConfiguration GridConfiguration => JaldaLin.GridConfiguration.Programs;

        protected override int CurrentPage
        {
            get => SelmerelPref.programs_current_page;
            set => SelmerelPref.programs_current_page = value;
        }

        /// <summary>
        /// The preference holds the count in large-tile pages, and with small tiles each shown page
        /// spans two of them. For example, a stored count of 5 reads as ceil(5 / 2.0) = 3. Setting
        /// the property to 4 from that state gives a difference of 1, doubled to 2, so 7 is stored
        /// and also handed to base.PageCount.
        /// </summary>
        protected override int PageCount
        {
            get => GridConfiguration.SmallTiles ? 
                (int)Math.Ceiling(SelmerelPref.programs_page_count / 2.0) : 
                SelmerelPref.programs_page_count;
            set
            {
                var pageCount = value - PageCount;
                if (GridConfiguration.SmallTiles)
                {
                    pageCount *= 2;
                }
                pageCount = SelmerelPref.programs_page_count + pageCount;
                base.PageCount = SelmerelPref.programs_page_count = pageCount;
            }
        }

        /// <summary>
        /// The pending program is taken from DataService at most once. It is appended after all
        /// stored programs for as long as it is pending.
        /// </summary>
        protected override List<IProgram> GetItems()
        {
            var list = DataService.Instance.GetPrograms(false).ToList();
            if (WaitNewItemsPosition && _newProgram == null)
            {
                _newProgram = DataService.Instance.TakeNewProgram();
            }
            if (_newProgram != null)
            {
                list.Add(_newProgram.Program);
            }
            return list;
        }

        public override void ResetNewItems()
        {
            // Discards any program still parked in DataService as well as the locally held one.
            DataService.Instance.TakeNewProgram();
            _newProgram = null;
            base.ResetNewItems();
        }

        /// <summary>
        /// Tiles in add mode place pending items. Otherwise, any latched flash tile is released
        /// first, and non-strobe flash tiles ignore taps. TAP, BLO and STROBE tiles run their
        /// function without changing the selection, while other tiles are selected first and then
        /// run. Effect ids from 101 through 143 also trigger the tap-sync speed hint.
        /// </summary>
        protected override void HandleTileClicked(ProgramTileView tile)
        {
            if (tile.AddMode)
            {
                AddNewItems(tile);
                return;
            }

            UnLatch(tile);
            if (tile.IsFlash && tile.Program.FunctionType != ProgramFunction.STROBE)
            {
                return; // flash ignore taps
            }
            if (tile.Program.EffectId >= 101 && tile.Program.EffectId <= 143)
            {
                SelmerelNavigation.Current.ShowHint(Hint.ChangeTapSyncSpeed);
            }
            bool transmitProgramOnTap = tile.Program.FunctionType == ProgramFunction.TAP ||
                                        tile.Program.FunctionType == ProgramFunction.BLO ||
                                        tile.Program.FunctionType == ProgramFunction.STROBE;
            if (!transmitProgramOnTap && tile.IsFlash)
            {
                return; // flash transmit/select only on touchdown
            }
            if (!transmitProgramOnTap)
            {
                SelectTile(tile);
            }
            TransmitProgramHelper.RunTileFunction(tile.Program);
            ShowProgramTileHints(tile.Program);
        }

        /// <summary>
        /// At most one branch applies, checked in this order: position 0 first, then TAP, then PGM
        /// with effect id 999. The last branch can show up to two hints.
        /// </summary>
        private static void ShowProgramTileHints(IProgram program)
        {
            if (program.Position == 0)
            {
                SelmerelNavigation.Current.ShowHint(Hint.EditorButton, HintAnchors.EditorButton);
                return;
            }
            if (program.FunctionType == ProgramFunction.TAP)
            {
                SelmerelNavigation.Current.ShowHint(Hint.ChangeTapSyncSpeed);
                return;
            }
            if (program.FunctionType == ProgramFunction.PGM && program.EffectId == 999)
            {
                if (!SelmerelPref.talkbackplus)
                {
                    SelmerelNavigation.Current.ShowHint(Hint.ChaseModeSound);
                }
                if (!DataService.Instance.AreAllLightsSupportLayers())
                {
                    SelmerelNavigation.Current.ShowHint(Hint.ChaseModeNotSupported);
                }
            }
        }

        /// <summary>
        /// Saves the pending program once its tile is placed. Only PGM tiles are then treated as
        /// clicked, which selects and transmits them.
        /// </summary>
        protected override void OnTileAdded(ProgramTileView tile)
        {
            if (_newProgram != null)
            {
                DataService.Instance.SaveNewProgram(_newProgram);
                PassOnControl.OnImportantChanges();
                _newProgram = null;
            }
            if (tile.Program.FunctionType != ProgramFunction.PGM)
            {
                return;
            }
            HandleTileClicked(tile);
        }

        /// <summary>
        /// Runs on the main thread. It persists the new tap interval and re-renders the text of TAP
        /// tiles only. GetItemView can return null for items without a current view, so those items
        /// are skipped.
        /// </summary>
        private void OnTapSyncHelperChanged()
        {
            SelmerelPref.sp_tap_sync_interval = TapSyncHelper.TapSyncInterval;
            var taps = Items.Where(x => x.FunctionType == ProgramFunction.TAP);
            foreach (var tap in taps)
            {
                GetItemView(tap)?.UpdateTexts();
            }
        }

        public void RemoveSelectedTiles()
        {
            // Deletes the programs from storage by id, then drops them from the in-memory list by
            // their IsSelected flag.
            DataService.Instance.DeletePrograms(SelectedItems.Select(x => x.Id));
            Items = Items.Where(x => !x.IsSelected).ToList();
            RefreshPages(false);
        }
        protected override void SaveData(IEnumerable<IProgram> items)
        {
            DataService.Instance.SavePrograms(items, false);
        }

        /// <summary>
        /// Keeps a single selection by deselecting all tiles first. Only PGM programs are also
        /// passed to DataService.SelectProgram.
        /// </summary>
        private void SelectTile(ProgramTileView tile)
        {
            DeselectAllTiles();
            tile.Program.IsSelected = true;
            if (tile.Program.FunctionType == ProgramFunction.PGM)
            {
                DataService.Instance.SelectProgram(tile.Program);
            }
            tile.RenderItem();
        }

        protected override void TryTouchDown(TouchActionEventArgs args)
        {
            var tile = _currentPage.GetTileByLocation(args.Location);
            // Records whether the tile under the finger was latched before base.TryTouchDown runs
            // the touch-down handlers, which unlatch it.
            _tileWasLatched = tile?.Program != null && tile.IsLatched;
            base.TryTouchDown(args);
        }

        /// <summary>
        /// Only flash tiles react. The tile's prior latch state is stored, and any latched tile is
        /// released. A first touch, or a touch after the delayed release is done, transmits the
        /// program for an unlatched PGM tile or the strobe value for a STROBE tile. Touching the
        /// same tile again before then sends a release with a null program and -1.
        /// </summary>
        protected override void OnTileTouchDown(ProgramTileView tile)
        {
            if (!tile.IsFlash)
            {
                return;
            }
            tile.WasLatched = tile.IsLatched;
            UnLatch(tile);
            tile.OnTouchDown();
            if (_lastTouchedFlashTile != tile || CoreService.Current.IsDelayedReleaseDone())
            {
                if (tile.Program.FunctionType == ProgramFunction.PGM && !tile.IsLatched)
                {
                    TransmitProgramHelper.TransmitProgram(tile.Program);
                }
                else if (tile.Program.FunctionType == ProgramFunction.STROBE)
                {
                    TransmitProgramHelper.TransmitStrobe(tile.Program.Strobe);
                }
            }
            else
            {
                TransmitProgramHelper.TransmitReleaseFlash(null, -1);
            }
            _lastTouchedFlashTile = tile;
        }

        /// <summary>
        /// BLO and TAP tiles never take part in latching. For other tiles, the latched item is
        /// cleared, and its view is unlatched and released with value 0.
        /// </summary>
        private void UnLatch(ProgramTileView tile, bool force = false)
        {
            if (tile.Program == null)
            {
                return;
            }
            if (tile.Program.FunctionType == ProgramFunction.BLO)
            {
                return;
            }
            if (tile.Program.FunctionType == ProgramFunction.TAP)
            {
                return;
            }
            CancelFadeOut();
            // now, there can be only one latched tile
            var lastLatchedProgram = Items.FirstOrDefault(x => x.IsLatched);
            if (lastLatchedProgram != null)
            {
                lastLatchedProgram.IsLatched = false;
            }
            if (_lastLatchedFlashTile == null)
            {
                _lastLatchedFlashTile = GetItemView(lastLatchedProgram);
            }
            if (_lastLatchedFlashTile != null)
            {
                // last latched flash will set it's own Selected state
                _lastLatchedFlashTile.UnLatch();
                _lastLatchedFlashTile = null;
                TransmitProgramHelper.TransmitReleaseFlash(tile.Program, 0);
            }
        }

        protected override void OnTileTouchUp(ProgramTileView tile, bool isTap)
        {
            if (tile.Program == null || !tile.IsFlash)
            {
                return;
            }
            // Parsed as (isTap && IsLatched) || _tileWasLatched. A tap on a latched tile, or any
            // touch on a tile that was latched at touch-down, unlatches it and releases with 0.
            if (isTap && tile.IsLatched || _tileWasLatched)
            {
                tile.UnLatch();
                _lastLatchedFlashTile = null;
                TransmitProgramHelper.TransmitReleaseFlash(tile.Program, 0);
            }
            else if (!tile.IsLatched || (tile.IsLatched && tile.WasLatched))
            {
                tile.OnTouchUp();
                TransmitProgramHelper.TransmitReleaseFlash(tile.Program, tile.Program.Flash);
            }
        }

        /// <summary>
        /// For strobe tiles, the absolute pan distance is truncated, and the code acts only on
        /// whole multiples of 10 pixels. Values below 7 are sent unchanged. Otherwise, the value
        /// minus 7 is converted to log scale, raised by y / 10, clamped to 1..100, converted back
        /// and offset by 7. A 30-pixel pan therefore adds 3 log steps. Program.Strobe itself is not
        /// modified, so each step is computed from the stored value plus the total pan distance.
        /// </summary>
        protected override void OnFlashTilePan(ProgramTileView tile, double deltaY)
        {
            var dy = Math.Abs(deltaY);
            if (tile.Program.FunctionType == ProgramFunction.STROBE)
            {
                var y = (int)dy;
                if (y % 10 == 0)
                {
                    var strobe = tile.Program.Strobe;
                    if (strobe >= 7)
                    {
                        const int limit = 100;
                        strobe = LogStrobeHelper.LinToLog(strobe - 7) + y / 10;
                        strobe = LogStrobeHelper.LogToLin(CheckRange(strobe, limit)) + 7;
                    }
                    TransmitProgramHelper.TransmitStrobe(strobe);
                }
                return;
            }
            if (dy >= tile.Height * 0.5 && !tile.IsLatched)
            {
                LatchTile(tile);
            }
        }

        /// <summary>
        /// Clearing _tileWasLatched keeps the following touch-up from treating this tile as
        /// previously latched and undoing the new latch.
        /// </summary>
        private void LatchTile(ProgramTileView tile)
        {
            if (Items.FirstOrDefault(x => x.IsLatched) != null)
            {
                UnLatch(tile);
            }
            _tileWasLatched = false;
            _lastLatchedFlashTile = tile;
            tile.Latch();
            SelectTile(tile);
        }

        private void CancelFadeOut()
        {
            if (_lastTouchedFlashTile != null && 
                _lastTouchedFlashTile.IsAnimationRunning)
            {
                _lastTouchedFlashTile?.CancelFadeOutAnimation();
            }
        }

        /// <summary>
        /// Long presses are ignored while arranging, and they reach only flash tiles.
        /// </summary>
        protected override void OnTileLongPress(ProgramTileView tile)
        {
            if (ArrangeMode)
            {
                return;
            }
            if (tile.IsFlash)
            {
                tile.LongPressHandler();
            }
        }

        public void OnDisappearing()
        {
        }

        protected override void RemoveItems(IEnumerable<IProgram> items)
        {
            DataService.Instance.DeletePrograms(items.Select(x => x.Id));
        }

        public override void OnAppeared()
        {
            base.OnAppeared();
            UpdateScenes();
        }

        private void UpdateScenes()
        {
            if (Items == null || !Items.Any())
            {
                return;
            }
            var scenes = Items.Where(x => x.FunctionType == ProgramFunction.SCENE);
            foreach (var scene in scenes)
            {
                RenderItem(scene);
            }
        }

        /// <summary>
        /// After the base adds the page, stored pages are shifted by CellsCount / 12 to make room.
        /// Inserting to the right moves pages after the current one, or after current + 1 with
        /// small tiles because the current page then spans two positions. Inserting to the left
        /// moves pages at or after the current one.
        /// </summary>
        protected override void OnAddEmptyPage(bool next)
        {
            base.OnAddEmptyPage(next);
            var entities = DataService.Instance.GetProgramPages().ToList();
            var smallTiles = GridConfiguration.SmallTiles;
            var position = smallTiles ? CurrentPage + 1 : CurrentPage;
            var pages = next ?
                entities.Where(x => x.Position > position).ToList() :
                entities.Where(x => x.Position >= CurrentPage).ToList();
            foreach (var page in pages)
            {
                page.Position += GridConfiguration.CellsCount / 12;
            }
            DataService.Instance.InsertOrUpdateProgramPages(pages, false);
            GenerateProgramPages();
        }

        /// <summary>
        /// With small tiles, the current page covers stored positions CurrentPage and CurrentPage +
        /// 1, so both are deleted. Later pages then move back by CellsCount / 12 before the base
        /// removes the page from the view.
        /// </summary>
        protected override void OnRemoveCurrentPage()
        {
            var entities = DataService.Instance.GetProgramPages();
            var smallTiles = GridConfiguration.SmallTiles;
            var removed = smallTiles ? 
                entities.Where(x => x.Position == CurrentPage || x.Position == CurrentPage + 1) : 
                entities.Where(x => x.Position == CurrentPage);
            DataService.Instance.DeleteProgramPages(removed.Select(x => x.Id));
            var pages = entities.Where(x => x.Position > (smallTiles ? CurrentPage + 1 : CurrentPage)).ToList();
            foreach (var page in pages)
            {
                page.Position -= GridConfiguration.CellsCount / 12;
            }
            DataService.Instance.InsertOrUpdateProgramPages(pages, false);
            base.OnRemoveCurrentPage();
        }

        /// <summary>
        /// Clamps the value to the range from 1 to limit. For example, 0 becomes 1 and 120 with a
        /// limit of 100 becomes 100.
        /// </summary>
        private int CheckRange(int value, int limit = 254)
        {
            return Math.Min(limit, Math.Max(1, value));
        }

        /// <summary>
        /// Regenerates the stored pages after arranging. Unlike GenerateProgramPages, it does not
        /// write the adjusted values back to CurrentPage or PageCount.
        /// </summary>
        protected override void OnPageAutomaticallyAddedAfterArrangingTiles()
        {
            var smallTiles = GridConfiguration.SmallTiles;
            var current = CurrentPage;
            var count = PageCount;
            DataService.Instance.GenerateProgramPages(smallTiles, ref current, ref count);
        }
        #endregion
    }
}
