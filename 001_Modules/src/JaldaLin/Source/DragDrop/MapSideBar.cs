/*
 * Builds a scrolling gray column with one item for each Sync target from the data service. Refresh
 * marks every item used when the selected map already holds an item with that target's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace JaldaLin
{
    public class MapSideBar : ScrollView
    {
        #region Constructors
        public MapSideBar()
        {
            var stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(4, 10),
                Spacing = 10,
                BackgroundColor = Color.Gray
            };

            // Each view model set as the items source gets a MapSideBarItemView, and that view
            // model becomes the view's binding context.
            BindableLayout.SetItemTemplate(stackLayout, new DataTemplate(() => new MapSideBarItemView()));
            Content = stackLayout;

            VerticalOptions = LayoutOptions.Fill;
            VerticalScrollBarVisibility = ScrollBarVisibility.Never;

            SetItemsSource();
            // Refresh reads its list back from the items source, so it has to run after
            // SetItemsSource.
            Refresh();
        }
        #endregion

        #region Methods
        private void SetItemsSource()
        {
            // The list is built once, here in the constructor, so later calls to Refresh update
            // these items but do not add or remove targets.
            var targets = DataService.Instance.GetTargets().Where((ITarget target) => target.Type == TargetTypes.Sync).ToList();

            var targetViewModels = new List<MapSideBarItemViewModel>();
            foreach (var target in targets)
            {
                var viewModel = new MapSideBarItemViewModel(target);
                targetViewModels.Add(viewModel);
            }

            BindableLayout.SetItemsSource(Content, targetViewModels);
        }

        public void Refresh()
        {
            var collection = BindableLayout.GetItemsSource(Content) as IEnumerable<MapSideBarItemViewModel>;
            var targetMapItems = MapService.Instance.SelectedMap.Items;

            foreach (var vm in collection)
            {
                // A target counts as used if any item on the selected map refers to its UniqueId.
                var isUsed = targetMapItems.Any((TargetMapItem i) => i.TargetId == vm.Target.UniqueId);
                vm.Refresh(isUsed);
            }
        }
        #endregion
    }
}
