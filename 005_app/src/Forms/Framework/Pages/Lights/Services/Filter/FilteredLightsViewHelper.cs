/*
 * Shows a toolbar filter button and a removable filter bar for a lights view, both driven by the
 * shared light filter in DataService. Clicking the button opens a popup. A confirmed popup, or a
 * reset from the bar, calls Refresh. Refresh removes the current bar, adds a new one only while
 * the filter reports IsFiltered, then has the view reload its lights. The helper holds at most one
 * bar at a time.
 */
namespace JaldaLin
{
    public class FilteredLightsViewHelper
    {
        private readonly IFilteredLightsView _view;
        private ToolbarButton _filterButton;
        private LightFilterBar _filterBar;

        public FilteredLightsViewHelper(IFilteredLightsView view)
        {
            this._view = view;
        }

        public ToolbarButton CreateFilterButton()
        {
            this._filterButton = new ToolbarButton("toolbar_ic_action_filter.png", false);
            this._filterButton.Clicked += this.FilterButtonClickedHandler;
            this._filterButton.AutomationId = "filter_button";
            return this._filterButton;
        }

        private async void FilterButtonClickedHandler()
        {
            LightsFilterPopup popup = new LightsFilterPopup();

            // Any popup result other than CONFIRM leaves the bar and the list as they are.
            if (await SelmerelNavigation.Current.ShowPopup(popup) != PopupResult.CONFIRM)
                return;

            this.Refresh();
        }

        public void ResetFilter()
        {
            DataService.Instance.LightFilter.ResetFilter();
            this.Refresh();
        }

        public void Refresh()
        {
            // Removing first keeps repeated refreshes from stacking bars in the view.
            this.RemoveLightsFilterBar();

            if (DataService.Instance.LightFilter.IsFiltered)
            {
                this._filterBar = new LightFilterBar();
                this._filterBar.Layout.ResetClicked += this.ResetFilter;

                this._view.AddLightsFilterBarLayout(this._filterBar.Layout);
            }

            this._view.RefreshLights();
        }

        private void RemoveLightsFilterBar()
        {
            if (this._filterBar == null)
                return;

            // Unsubscribing before the reference is dropped stops a detached bar from still
            // triggering ResetFilter.
            this._filterBar.Layout.ResetClicked -= this.ResetFilter;

            this._view.RemoveLightsFilterBarLayout(this._filterBar.Layout);

            this._filterBar = null;
        }
    }
}
