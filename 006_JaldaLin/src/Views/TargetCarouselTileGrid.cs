/*
 * Shows targets as tiles across carousel pages, loading and saving them through DataService and
 * persisting the page count and current page in SelmerelPref. Deleted targets stay in Items and
 * are laid out on extra pages after the live ones; VirtualPageCount counts those pages, and
 * tapping a deleted tile restores its target. PageCount converts between the stored page count and
 * small-tile mode, where two stored pages show as one. Removal, arrange-mode changes and restores
 * all finish with ReloadData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace JaldaLin
{
    public class TargetCarouselTileGrid : CarouselTileGrid<ITarget, TargetTileView, TileGridPage<ITarget, TargetTileView>>, ITargetsView, ITargetsGridView, ITargetsAdminView
    {
        /// <summary>
        /// Holds the target being restored. UpdateNewItemPosition uses it to jump to that target's
        /// page, and ReloadData clears it.
        /// </summary>
        private ITarget _resoreTarget;

        public new IEnumerable<ITarget> Targets => Items;
        public IEnumerable<ITarget> SelectedTargets => SelectedItems;
        /// <summary>
        /// Adds the pages that hold only deleted targets, so the carousel can scroll onto them.
        /// </summary>
        public override int LastPageIndex => base.LastPageIndex + VirtualPageCount;
        protected override GridConfiguration GridConfiguration => GridConfiguration.Targets;
        private readonly TargetsTab _tab;
        /// <summary>
        /// Refreshes the tab's toolbar buttons and the banner whenever the base grid reports a
        /// change in the position of pending new items.
        /// </summary>
        protected override void OnWaitNewItemsPositionChanged() { _tab.UpdateToolbarButtons(); CoreBanner.Update(); }
        public TargetCarouselTileGrid(TargetsTab tab) { _tab = tab; }

        protected override int CurrentPage
        {
            get => SelmerelPref.TargetsCurrentPage;
            set => SelmerelPref.TargetsCurrentPage = value;
        }

        protected override int PageCount
        {
            get
            {
                // For example, with 5 stored pages, small tiles show Ceiling(2.5) = 3 pages.
                if (!GridConfiguration.SmallTiles)
                {
                    return SelmerelPref.TargetsPageCount;
                }
                else
                {
                    return (int)Math.Ceiling(SelmerelPref.TargetsPageCount / 2.0);
                }
            }
            set
            {
                // The change is computed in displayed pages and doubled for small tiles. For
                // example, with 6 stored pages (3 shown), setting 2 gives a delta of -1, doubled
                // to -2, so 4 pages are stored. The base receives the stored count.
                var pageCountDelta = value - PageCount;

                if (GridConfiguration.SmallTiles)
                {
                    pageCountDelta *= 2;
                }

                SelmerelPref.TargetsPageCount = SelmerelPref.TargetsPageCount + pageCountDelta;
                base.PageCount = SelmerelPref.TargetsPageCount;
            }
        }

        /// <summary>
        /// No limit is set on how many targets can be added at once.
        /// </summary>
        protected override int MaxNewItemsCount => int.MaxValue;

        protected override int _lastPageIndexFromItems
        {
            get
            {
                // The highest page among live targets with a Position above 0, or 0 if there are
                // none.
                if (!Items.Where(x => !x.IsDeleted && x.Position > 0).Any())
                {
                    return 0;
                }

                return Items.Where(x => !x.IsDeleted && x.Position > 0).Max(x => x.Page);
            }
        }

        /// <summary>
        /// For example, deleted targets on pages 0, 2, 2 and 3 count as 2, because page 0 is
        /// excluded and repeated pages count once.
        /// </summary>
        private int VirtualPageCount => Items.Where(x => x.IsDeleted && x.Page != 0).Select(x => x.Page).Distinct().Count();

        protected override List<ITarget> GetItems()
        {
            return DataService.Instance.GetTargets().ToList();
        }

        public override void ReloadData()
        {
            base.ReloadData();
            // Cleared only after base.ReloadData, so the restored target is still set while the
            // base reload runs.
            _resoreTarget = null;
        }

        protected override void UpdateNewItemPosition(ITarget newItem)
        {
            // After a restore has finished, the base positions the item and the carousel moves to
            // the item's page.
            if (_resoreTarget != null && !_resoreTarget.IsDeleted)
            {
                base.UpdateNewItemPosition(newItem);
                CurrentPageIndex = newItem.Page;
                return;
            }

            // In add mode the new item starts from TilePosition 0 before the base positions it;
            // outside add mode nothing changes.
            if (_addMode)
            {
                newItem.TilePosition = 0;
                base.UpdateNewItemPosition(newItem);
            }
        }

        protected override void RefreshPages(bool isArrangeProcess = false)
        {
            // Deleted targets are packed in order from the page after the last one, or from page 0
            // if every target is deleted. For example, with 12 cells and PageCount 3, 14 deleted
            // targets fill page 3 cells 0 to 11, then page 4 cells 0 and 1.
            var deletedItems = Items.Where(t => t.IsDeleted);
            if (deletedItems.Any())
            {
                var lastNonDeletedPageIndex = Items.Where(t => !t.IsDeleted).Any() ? PageCount - 1 : -1;
                var pageIndex = lastNonDeletedPageIndex + 1;
                var cellIndex = 0;

                foreach (var target in deletedItems)
                {
                    target.TilePosition = TilePositionCalc.GetTilePosition(
                        pageIndex,
                        cellIndex,
                        GridConfiguration.CellsCount);
                    cellIndex++;
                    if (cellIndex == GridConfiguration.CellsCount)
                    {
                        cellIndex = 0;
                        pageIndex++;
                    }
                }
            }

            // The positions are assigned first so that the base layout places the deleted tiles on
            // those trailing pages.
            base.RefreshPages(isArrangeProcess);
        }

        public void RemoveSelectedTargets()
        {
            var pages = Items.Select(x => x.Page).Distinct();

            foreach (var page in pages)
            {
                //hot fix for case when all targets on page selected. To prevent empty last
                //creating page from nonselected items
                if (!Items.Where(x => x.Page == page && !x.IsSelected).Any())
                {
                    // Each fully selected page removes one page and moves targets on later pages
                    // back by one page of cells; with 12 cells, position 30 becomes 18.
                    PageCount--;
                    foreach (var targetToMove in Items.Where(x => x.Page > page))
                    {
                        targetToMove.TilePosition -= GridConfiguration.CellsCount;
                    }
                }
            }

            // The deletion is stored before Items drops the selected targets and the grid reloads.
            DataService.Instance.DeleteTargets(SelectedTargets);

            Items = Items.Where(x => !x.IsSelected).ToList();
            ReloadData();
        }

        public void StartArrangeMode()
        {
            ArrangeMode = true;
            ReloadData();
        }

        public override void EndArrangeMode()
        {
            base.EndArrangeMode();
            ReloadData();
        }

        protected override void HandleTileClicked(TargetTileView tile)
        {
            // The checks run in order: an add tile adds items, a deleted tile restores its target,
            // and any other tile is selected.
            if (tile.AddMode)
            {
                AddNewItems(tile);
                return;
            }

            if (tile.IsDeleted)
            {
                RestoreTarget(tile.Target);
                return;
            }

            // Each target returned by SelectTarget is rendered again. A hint is shown once more
            // than one target is selected.
            foreach (var target in DataService.Instance.SelectTarget(tile.Target))
            {
                RenderItem(target);
            }

            if (Items.Count(x => x.IsSelected) > 1)
            {
                SelmerelNavigation.Current.ShowHint(Hint.HINT_MULTY_TARGET);
            }
        }

        private async void RestoreTarget(ITarget target)
        {
            // Stored before the restore starts, so the reload in the callback can find it in
            // UpdateNewItemPosition.
            _resoreTarget = target;

            SetRestorer.RestoreDeletedTarget(target, () => ReloadData());
        }

        public void OnDisappearing()
        {
        }

        public void SelectionChanged(TargetCellViewModel viewModel)
        {
        }

        public void ToggleIdentify(TargetCellViewModel viewModel)
        {
        }

        public void IdentifyAll(bool enabled)
        {
        }

        protected override void SaveData(IEnumerable<ITarget> items)
        {
            // Items are saved through DataService, with null passed as the second argument.
            DataService.Instance.UpdateTargets(items, null);
        }

        protected override void RemoveItems(IEnumerable<ITarget> items)
        {
            DataService.Instance.DeleteTargets(items);
        }
    }
}
