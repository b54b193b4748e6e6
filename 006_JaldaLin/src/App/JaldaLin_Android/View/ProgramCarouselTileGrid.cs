/*
 * Drives the program tile carousel: it loads programs from DataService, maps the stored page count
 * and page positions onto visible pages, and turns taps, presses, pans and long presses on tiles
 * into program, strobe and flash-release transmissions. A program added elsewhere waits in
 * _newProgram and is appended to the item list until the user drops it on a cell, and only then is
 * it saved. Flash tiles follow a touch-down, pan, touch-up sequence that shares _tileWasLatched,
 * _lastLatchedFlashTile and _lastTouchedFlashTile, so at most one tracked latch exists and a
 * second tap on the same tile can cancel a fade instead of sending again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace JaldaLin
{
    public class ProgramCarouselTileGrid : CarouselTileGrid<IProgram, ProgramTileView, ProgramTileGridPage>
    {
        /// <summary>
        /// Pending program taken from DataService while the grid waits for its position; cleared
        /// once the tile is placed or the wait is reset.
        /// </summary>
        private NewProgram _newProgram;
        /// <summary>
        /// View of the currently latched flash tile, set by LatchTile and cleared when UnLatch or a
        /// touch-up releases it.
        /// </summary>
        private ProgramTileView _lastLatchedFlashTile;
        /// <summary>
        /// Last flash tile touched; a repeat touch-down on it counts as a fade cancel, and its
        /// fade-out animation can be cancelled.
        /// </summary>
        private ProgramTileView _lastTouchedFlashTile;
        /// <summary>
        /// Latch state of the tile under the finger at touch-down, read on touch-up to decide
        /// whether to release the latch.
        /// </summary>
        private bool _tileWasLatched;

        public override void ReloadData()
        {
            // Pages are regenerated before the base reload so the items and pages it reads match
            // stored data.
            DataService.Instance.GenerateProgramPages();
            base.ReloadData();
        }

        public override GridConfiguration GridConfiguration => JaldaLin.GridConfiguration.Programs;

        protected override int CurrentPage
        {
            // Stored in preferences so the page shown survives reloads and restarts.
            get => SelmerelPref.ProgramsCurrentPage;
            set => SelmerelPref.ProgramsCurrentPage = value;
        }

        protected override int PageCount
        {
            get
            {
                // The stored count is in large-tile pages; with small tiles one visible page shows
                // two stored pages, so 5 stored pages display as ceil(2.5) = 3.
                if (!GridConfiguration.SmallTiles) return SelmerelPref.ProgramsPageCount;
                return (int) Math.Ceiling(SelmerelPref.ProgramsPageCount / 2.0);
            }
            set
            {
                // The change is worked out in visible pages and turned back into stored pages:
                // showing 3 and setting 4 with small tiles adds 1 * 2 = 2, so 5 stored becomes 7.
                var count = value - PageCount;
                if (GridConfiguration.SmallTiles) count *= 2;

                var v = SelmerelPref.ProgramsPageCount + count;
                // The base also gets the stored count, not the visible one.
                SelmerelPref.ProgramsPageCount = base.PageCount = v;
            }
        }

        protected override List<IProgram> GetItems()
        {
            var items = DataService.Instance.GetPrograms().ToList();
            // The pending program is taken from DataService only once per wait; later calls reuse
            // the cached one so the same program is not fetched again.
            if (WaitNewItemsPosition && _newProgram == null)
                _newProgram = DataService.Instance.TakeNewProgram();
            if (_newProgram != null)
                items.Add(_newProgram.Program);
            return items;
        }

        public override void ResetNewItems()
        {
            // The pending program is taken and dropped so DataService no longer holds it, even if
            // it was never fetched here.
            DataService.Instance.TakeNewProgram();
            _newProgram = null;
            base.ResetNewItems();
        }

        protected override void HandleTileClicked(ProgramTileView tile)
        {
            // In add mode the click places the pending item on this tile instead of running a
            // function.
            if (tile.AddMode)
            {
                AddNewItems(tile);
                return;
            }

            // Any other latched flash tile is released before this tile acts.
            UnLatch(tile);

            // Flash tiles act here only with the Tap function; other flash behaviour runs through
            // the touch-down, pan and touch-up handlers.
            if (tile.IsFlash && tile.Program.FunctionType != ProgramFunction.Tap)
                return;

            // Effect ids from 101 to 143 inclusive show the TapSync hint before the function runs.
            if (tile.Program.EffectId >= 101 && tile.Program.EffectId <= 143)
                App.Current.CorePage.ShowHint(Hints.HINT_TAPSYNC);

            var isMulti = tile.Program.FunctionType == ProgramFunction.Tone
                          || tile.Program.FunctionType == ProgramFunction.Standard
                          || tile.Program.FunctionType == ProgramFunction.Tap;

            //unsupported type
            if (!isMulti && tile.IsFlash)
                return;

            // Only functions outside Tone, Standard and Tap change the single selection; those
            // three run without selecting.
            if (!isMulti)
                SelectTile(tile);

            TransmitProgramHelper.RunTileFunction(tile);
        }

        protected override void OnTileAdded(ProgramTileView tile)
        {
            if (_newProgram != null)
            {
                // The placed program is saved only now, once it has a position, and the cache is
                // cleared so GetItems stops appending it.
                DataService.Instance.SaveNewProgram(_newProgram);
                _newProgram = null;
            }

            // A newly placed Normal program is run at once as if clicked.
            if (tile.Program.FunctionType == ProgramFunction.Normal)
                HandleTileClicked(tile);
        }

        /// <summary>
        ///     TapSync has been changed - refresh all tiles with Tone-function
        /// </summary>
        public void OnTapSyncHelperChanged()
        {
            // Only Tone items are refreshed; items with no view on the current pages return null
            // and are skipped.
            foreach (var program in Items.Where(x => x.FunctionType == ProgramFunction.Tone))
                GetItemView(program)?.UpdateTexts();
        }

        public void RemoveSelectedTiles()
        {
            // Stored programs are deleted by Id first, then the in-memory list keeps every item
            // not flagged IsSelected.
            DataService.Instance.DeletePrograms(SelectedItems.Select(x => x.Id));
            Items = Items.Where(x => !x.IsSelected).ToList();
            RefreshPages();
        }

        protected override void SaveData(IEnumerable<IProgram> items)
        {
            // Persists the given programs through DataService, used by the base grid when items
            // change.
            DataService.Instance.SavePrograms(items);
        }

        private void SelectTile(ProgramTileView tile)
        {
            // Clears the previous selection so only one tile is selected at a time.
            DeselectAllTiles(); //only one tile should be selected at a time


            tile.Program.IsSelected = true;
            // Only Normal programs are reported to DataService as the selected program; others are
            // just flagged and redrawn.
            if (tile.Program.FunctionType == ProgramFunction.Normal)
                DataService.Instance.SelectProgram(tile.Program);

            tile.RenderItem();
        }

        protected override void TryTouchDown(TouchActionEventArgs args)
        {
            // The tile is found by touch location before the base handler runs, so the latch state
            // is captured before any touch logic changes it.
            var tile = _currentPage.GetTileByLocation(args.Location);
            _tileWasLatched = tile?.Program != null && tile.IsLatched;
            base.TryTouchDown(args);
        }

        protected override void OnTileTouchDown(ProgramTileView tile)
        {
            if (!tile.IsFlash)
                return;

            // Saved before UnLatch so touch-up can tell whether this tile was already latched when
            // the finger went down.
            tile.WasLatched = tile.IsLatched;

            UnLatch(tile);

            tile.OnTouchDown();

            // in a second tap, the first press is just a fade cancel...
            if (_lastTouchedFlashTile != tile || App.Current.Service.IsDelayedReleaseDone())
            {
                // A Normal tile is sent only when not latched, and a Tap tile sends its strobe
                // value instead of the program.
                if (tile.Program.FunctionType == ProgramFunction.Normal && !tile.IsLatched)
                    TransmitProgramHelper.TransmitProgram(tile.Program);
                else if (tile.Program.FunctionType == ProgramFunction.Tap)
                    TransmitProgramHelper.TransmitStrobe(tile.Program.Strobe);
            }
            else
            {
                //fade cancel
                TransmitProgramHelper.TransmitReleaseFlash(null, -1);
            }

            // Recorded after the decision above so the next touch-down compares against this tile.
            _lastTouchedFlashTile = tile;
        }

        private void UnLatch(ProgramTileView tile, bool force = false)
        {
            if (tile.Program == null)
                return;
            //fade latched tile (standard function, tone, or function) - the flash tile also fades on release, so no latch handling is necessary
            if (tile.Program.FunctionType == ProgramFunction.Standard)
                return;
            if (tile.Program.FunctionType == ProgramFunction.Tone)
                return;

            // A fade-out still animating on the last touched tile is stopped before a release is
            // sent.
            CancelFadeOut();
            // The latch flag lives on the program item, so it is cleared even when no view is
            // tracked.
            var latch = Items.FirstOrDefault(x => x.IsLatched);
            if (latch != null)
                latch.IsLatched = false;

            if (_lastLatchedFlashTile == null)
                _lastLatchedFlashTile = GetItemView(latch);

            if (_lastLatchedFlashTile != null)
            {
                _lastLatchedFlashTile.UnLatch();
                _lastLatchedFlashTile = null;
                TransmitProgramHelper.TransmitReleaseFlash(tile.Program, 0);
            }
        }

        protected override void OnTileTouchUp(ProgramTileView tile, bool isTap)
        {
            if (tile.Program == null || !tile.IsFlash)
                return;

            // Evaluates as (isTap and latched) or latched at touch-down: a tap on a latched tile,
            // or lifting a finger that went down on a latched tile, releases the latch at once.
            if (isTap && tile.IsLatched || _tileWasLatched) // unlatch on tab
            {
                tile.UnLatch();
                _lastLatchedFlashTile = null;
                TransmitProgramHelper.TransmitReleaseFlash(tile.Program, 0);
            }
            else if (!tile.IsLatched || tile.IsLatched && tile.WasLatched) // fade effect
            {
                tile.OnTouchUp();
                TransmitProgramHelper.TransmitReleaseFlash(tile.Program, tile.Program.Flash);
            }
        }

        protected override void OnFlashTilePan(ProgramTileView tile, double deltaY)
        {
            // The pan direction is ignored; only its distance counts.
            var absY = Math.Abs(deltaY);
            if (tile.Program.FunctionType == ProgramFunction.Tap)
            {
                var iAbsY = (int) absY;
                // Strobe is sent only when the whole-number distance is a multiple of 10,
                // including 0.
                if (iAbsY % 10 == 0)
                {
                    var str = tile.Program.Strobe;
                    // Values of 7 and up are shifted on the log scale by one step per 10 units and
                    // mapped back: panning 30 adds 3 log steps to Strobe - 7, the sum is passed to
                    // CheckRange with 100, then 7 is added back; values below 7 are sent
                    // unchanged.
                    if (str >= 7)
                    {
                        str = LogStrobeHelper.LinToLog(str - 7) + iAbsY / 10;
                        str = LogStrobeHelper.LogToLin(SelmerelUtils.CheckRange(str, 100)) + 7;
                    }

                    TransmitProgramHelper.TransmitStrobe(str);
                }

                return;
            }

            // Other flash tiles latch once the pan covers half the tile's height, and only if not
            // already latched.
            if (absY >= tile.Height * 0.5 && !tile.IsLatched)
                LatchTile(tile);
        }

        private void LatchTile(ProgramTileView tile)
        {
            // A previous latch is released first so one tile holds it at a time.
            if (Items.FirstOrDefault(x => x.IsLatched) != null)
                UnLatch(tile); //unlatch previously latched

            // Cleared so the touch-up that ends this pan does not release the latch just made.
            _tileWasLatched = false;

            _lastLatchedFlashTile = tile;
            tile.Latch();
            SelectTile(tile);
        }

        private void CancelFadeOut()
        {
            if (_lastTouchedFlashTile != null && _lastTouchedFlashTile.IsAnimationRunning)
                _lastTouchedFlashTile?.CancelFadeOutAnimation();
        }

        protected override void OnTileLongPress(ProgramTileView tile)
        {
            // Long presses are ignored while tiles are being arranged.
            if (ArrangeMode)
                return;

            if (tile.IsFlash)
                tile.LongPressHandler();
        }

        public void OnDisappearing()
        {
        }

        protected override void RemoveItems(IEnumerable<IProgram> items)
        {
            // Deletes the given programs from storage by Id.
            DataService.Instance.DeletePrograms(items.Select(x => x.Id));
        }

        public override void OnAppeared()
        {
            base.OnAppeared();
            // Scene tiles are redrawn each time the grid appears.
            UpdateScenes();
        }

        private void UpdateScenes()
        {
            // Nothing to redraw when the items are not loaded or are empty.
            if (Items == null || !Items.Any())
                return;

            foreach (var program in Items.Where(x => x.FunctionType == ProgramFunction.Scene))
                RenderItem(program);
        }

        protected override void OnAddEmptyPage(bool next)
        {
            base.OnAddEmptyPage(next);
            var pages = DataService.Instance.GetProgramPages().ToList();
            // With small tiles the current view page covers stored pages CurrentPage and
            // CurrentPage + 1, so an insert to the right starts after the second one.
            var position = GridConfiguration.SmallTiles ? CurrentPage + 1 : CurrentPage;

            // Inserting right shifts only pages after the position; inserting left also shifts the
            // page at CurrentPage itself.
            var pagesToUpdate = next
                ? pages.Where(x => x.Position > position).ToList()
                : pages.Where(x => x.Position >= CurrentPage).ToList();

            // Positions move by CellsCount / 12; with CellsCount 24 each later page moves by 2.
            foreach (var page in pagesToUpdate) page.Position += GridConfiguration.CellsCount / 12;

            DataService.Instance.InsertOrUpdateProgramPages(pagesToUpdate);

            // Pages are rebuilt from the updated positions.
            DataService.Instance.GenerateProgramPages();
        }

        protected override void OnRemoveCurrentPage()
        {
            var pages = DataService.Instance.GetProgramPages();

            // With small tiles a view page holds two stored pages, so both are deleted.
            var pagesToRemove = GridConfiguration.SmallTiles
                ? pages.Where(x => x.Position == CurrentPage || x.Position == CurrentPage + 1)
                : pages.Where(x => x.Position == CurrentPage);

            DataService.Instance.DeleteProgramPages(pagesToRemove.Select(x => x.Id));

            // Pages after the removed ones move back by the same CellsCount / 12 step used when
            // inserting.
            var pagesToUpdate = pages.Where(x => x.Position > (GridConfiguration.SmallTiles ? CurrentPage + 1 : CurrentPage)).ToList();
            foreach (var page in pagesToUpdate) page.Position -= GridConfiguration.CellsCount / 12;

            DataService.Instance.InsertOrUpdateProgramPages(pagesToUpdate);

            // The base removal runs last, after storage already reflects the change.
            base.OnRemoveCurrentPage();
        }
    }
}
