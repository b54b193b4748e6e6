/*
 * Keeps a lights view's filter toolbar button and filter bar in step with the shared light filter
 * in DataService. Clicking the button opens a filter popup, and an OK result triggers Refresh.
 * Refresh removes any old bar, adds a new one only while the filter is active, and then reloads
 * the view's lights. ResetFilter clears the shared filter and refreshes in the same way.
 */
namespace JaldaLin
{
    public class FilteredLightsViewHelper
    {
        readonly IFilteredLightsView _view;

        ToolbarButton _filterButton;
        LightFilterBar _filterBar;

        public FilteredLightsViewHelper(IFilteredLightsView view)
        {
            _view = view;
        }

        public ToolbarButton CreateFilterButton()
        {
            _filterButton = new ToolbarButton("toolbar_ic_action_filter.png");
            _filterButton.Clicked += FilterButtonClickedHandler;
            return _filterButton;
        }

        async void FilterButtonClickedHandler()
        {
            var popup = new LightsFilterPopup();
            var res = await popup.Show(App.CurrentPage);
            if (res != PopupResult.OK)
            {
                return;
            }
            Refresh();
        }

        public void ResetFilter()
        {
            DataService.Instance.LightFilter.ResetFilter();
            Refresh();
        }

        public void Refresh()
        {
            // The old bar is always removed first, so repeated refreshes never stack bars or leave
            // reset handlers attached.
            RemoveLightsFilterBar();
            if (DataService.Instance.LightFilter.IsFiltered)
            {
                _filterBar = new LightFilterBar();
                _filterBar.Layout.ResetClicked += ResetFilter;
                _view.AddLightsFilterBarLayout(_filterBar.Layout);
            }
            _view.RefreshLights();
        }

        void RemoveLightsFilterBar()
        {
            if (_filterBar == null)
            {
                return;
            }
            // Unsubscribing before the layout is dropped means a discarded bar can no longer
            // trigger ResetFilter.
            _filterBar.Layout.ResetClicked -= ResetFilter;
            _view.RemoveLightsFilterBarLayout(_filterBar.Layout);
            _filterBar = null;
        }
    }
}
