/*
 * A ListView showing one TargetCell per target, backed by an ObservableListCollection of
 * TargetCellViewModel that ReloadData rebuilds from DataService. While alive it listens to
 * DataService.TargetsUpdated and forwards each update, by kind, to the matching row; Dispose
 * removes that handler. Arrange mode is the Sorting attached flag: deleted targets are left out,
 * rows are built with IsArranging set, and each reorder recomputes page and tile positions.
 */
using System;
using System.Collections.Generic;

using System.Collections;
using System.Linq;

using Selmerel.Base.Logging;
using Selmerel.UI.Forms.Components;
using Selmerel.UI.Forms.Page;
using Selmerel.UI.Forms.Script;
using Selmerel.UI.Forms.Utils;
using Selmerel.UI.Forms.Utils.Extensions;
using Xamarin.CommunityToolkit.Xaml;
using Xamarin.Forms;
using Selmerel.UI.Forms.Scripts;
using Selmerel.UI.Forms.List;

namespace JaldaLin
{
    public class TargetsListView : ListView, ITargetsView, ITargetsAdminView, IDisposable
    {
        /// <summary>
        /// Kept alongside ItemsSource; Targets, UpdateDataPositions and IdentifyAll read this field
        /// rather than ItemsSource.
        /// </summary>
        private ObservableListCollection<TargetCellViewModel> _listSource;

        public bool ArrangeMode => Sorting.GetIsSortable(this);

        private IEnumerable<ITarget> Targets => _listSource.Select(vm => vm.Target);

        public TargetsListView() : base(ListViewCachingStrategy.RecycleElementAndDataTemplate)
        {
            Margin = new Thickness(0, 1, 0, 0);
            BackgroundColor = Colors.Transparent;
            HasUnevenRows = true;
            IsGroupingEnabled = false;
            SeparatorColor = Colors.Black;
            SelectionMode = ListViewSelectionMode.None;
            // Rows are recycled, so each TargetCell is rebound to a new view model through
            // BindingContext instead of being rebuilt.
            ItemTemplate = new DataTemplate(() => new TargetViewCell { View = new TargetCell() });
            // The singleton holds this handler until IDisposable.Dispose removes it.
            DataService.Instance.TargetsUpdated += DataServiceTargetUpdatedHandler;
        }

        void IDisposable.Dispose()
        {
            DataService.Instance.TargetsUpdated -= DataServiceTargetUpdatedHandler;
        }

        private void DataServiceTargetUpdatedHandler(List<ITarget> targets, DataService.TargetUpdateType type)
        {
            ObservableListCollection<TargetCellViewModel> listSource = ItemsSource as ObservableListCollection<TargetCellViewModel>;
            // Updates that arrive before the first load, or while ReloadData has ItemsSource
            // cleared, are dropped.
            if (listSource == null) return;
            foreach (ITarget target in targets)
            {
                if (target == null) continue;
                // Rows are matched by UniqueId; targets with no row in the current list are
                // skipped.
                TargetCellViewModel target2 = listSource.FirstOrDefault(t => t.Target.UniqueId == target.UniqueId);
                if (target2 == null) continue;
                if (type == DataService.TargetUpdateType.LastProgram)
                {
                    target2.UpdateLastProgram();
                }
                else if (type == DataService.TargetUpdateType.Brightness)
                {
                    target2.UpdateDetail();
                }
                else if (type == DataService.TargetUpdateType.Selected)
                {
                    target2.IsSelected = target.IsSelected;
                }
                else if (type == DataService.TargetUpdateType.Identify)
                {
                    target2.IsIdentifyActive = target.IsIdentifyActive;
                }
                else if (type == DataService.TargetUpdateType.Deleted)
                {
                    target2.IsDeleted = target.IsDeleted;
                }
                else
                {
                    // An unknown update kind breaks into an attached debugger and otherwise
                    // changes nothing.
                    System.Diagnostics.Debugger.Break();
                }
            }
        }

        public void RemoveSelectedTargets()
        {
            List<ITarget> targets = DataService.Instance.GetSelectedTargets().ToList();
            DataService.Instance.DeleteTargets(targets);
            // Rebuilt so the rows reflect DataService's target lists after the deletion.
            ReloadData();
        }

        public void OnAppeared()
        {
            // Loads only on the first appearance; later appearances keep the existing rows.
            if (ItemsSource == null)
            {
                ReloadData();
            }
        }

        public void OnDisappearing()
        {
            // Leaving the view turns identify off for every plain target in the list.
            IdentifyAll(false);
        }

        public void StartArrangeMode()
        {
            Sorting.SetIsSortable(this, true);
            ReloadData();
        }

        public void EndArrangeMode()
        {
            Sorting.SetIsSortable(this, false);
            ReloadData();
        }

        public void ReloadData()
        {
            // Cleared first so the view drops the old rows before the new collection is assigned.
            ItemsSource = null;
            var targets = GetTargets();
            if (!ArrangeMode)
            {
                IEnumerable<ITarget> deleted = DataService.Instance.GetDeletedTargets();
                // Outside arrange mode, deleted targets are appended after the filtered and sorted
                // ones.
                targets = targets.Concat(deleted);
            }
            List<TargetCellViewModel> tileModel = targets.Select(target => new TargetCellViewModel(this, target, ArrangeMode)).ToList();

            _listSource = new ObservableListCollection<TargetCellViewModel>(tileModel);
            // OrderChanged passes the index the moved item now occupies.
            _listSource.OrderChanged += UpdateDataPositions;
            ItemsSource = _listSource;
        }

        private IEnumerable<ITarget> GetTargets()
        {
            return DataService.Instance.GetFilteredAndSortedTargets();
        }

        private void UpdateDataPositions(int index)
        {
            try
            {
                int count = Targets.Count();

                ITarget currentTarget = Targets.ElementAt(index);
                // The slot follows the item before it: if index 3 is on page 1 at position 11,
                // position 12 wraps to page 2 position 0; at index 0 there is no previous item, so
                // page 0 position 0 is used.
                ITarget previousTarget = Targets.ElementAtOrDefault(index - 1);

                int page = 0;
                int pagePosition = 0;

                if (previousTarget != null)
                {
                    page = previousTarget.Page;
                    pagePosition = previousTarget.PagePosition + 1;
                    if (pagePosition == 12)
                    {
                        pagePosition = 0;
                        page++;
                    }
                }

                // targets_page_count is a count, so the last page index is one less.
                int lastPage = SelmerelPref.targets_page_count - 1;

                // All targets are rearranged from the computed start slot, then the moved target's
                // TilePosition is set from that page and position.
                TilePositionCalc.ArrangeItems(Targets, pagePosition, page, lastPage, GridConfiguration.Targets.CellsCount);
                currentTarget.TilePosition = TilePositionCalc.GetTilePosition(page, pagePosition, GridConfiguration.Targets.CellsCount);
            }
            catch (Exception)
            {
                // Any exception here, such as an index out of range, breaks into an attached
                // debugger and is then swallowed.
                System.Diagnostics.Debugger.Break();
            }
        }

        private void IdentifyAll(bool enabled)
        {
            // Does nothing before the first load; only plain target rows are affected.
            if (_listSource == null) return;
            LightIdentifyHelper.SetIdentifyForTargets(_listSource
                .Where(vm => vm.Target.Type == TargetTypes.Target)
                .Select(vm => vm.Target), enabled);
        }
    }
}
