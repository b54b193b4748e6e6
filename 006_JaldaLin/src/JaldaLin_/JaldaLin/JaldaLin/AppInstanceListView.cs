/*
 * Shows a list of app instances as rows drawn by AppInstanceView and raises ItemClicked with the
 * AppInstance of the row that was tapped. Refresh matches the bound collection of
 * AppInstanceViewModel against a new list by id. Rows already shown are updated in place, and rows
 * are removed or inserted only for ids that left or joined the list. Each view model's Clicked
 * event reaches ItemClicked through OnClicked.
 */
namespace JaldaLin
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Xamarin.Forms;

    public class AppInstanceListView : CustomListView
    {
        public event Action<AppInstance> ItemClicked;

        /// <summary>
        /// Bound as ItemsSource in the constructor; only Refresh changes it, which keeps the shown
        /// rows and these view models in step.
        /// </summary>
        private readonly ObservableCollection<AppInstanceViewModel> _source;

        public AppInstanceListView()
        {
            _source = new ObservableCollection<AppInstanceViewModel>();

            var dataTemplate = new DataTemplate(() =>
            {
                var view = new AppInstanceView
                {
                    Margin = new Thickness(0, 1),
                };

                return new ViewCell
                {
                    View = view,
                };
            });

            var effect = new AllowsSelectionEffect();
            Effects.Add(effect);

            ItemsSource = _source;
            RowHeight = 62;
            HasUnevenRows = true;
            BackgroundColor = Color.Transparent;
            SeparatorVisibility = SeparatorVisibility.None;
            SeparatorColor = Color.Transparent;
            ItemTemplate = dataTemplate;
        }

        /// <summary>
        /// Matching is by App.Id, with one scan of the other collection for each item. Existing
        /// rows keep their current order, and apps not yet shown are appended in the order they
        /// have in apps. With duplicate ids in apps, only the first of them gets a row and supplies
        /// its data.
        /// </summary>
        public void Refresh(List<AppInstance> apps)
        {
            var garbages = new List<AppInstanceViewModel>();
            foreach (var viewModel in _source)
            {
                var app = apps.FirstOrDefault(a => a.Id.Equals(viewModel.App.Id));
                if(app == null)
                {
                    garbages.Add(viewModel);
                    continue;
                }

                viewModel.App = app;
            }

            // Removal waits until the loop is done because changing _source while it is being
            // enumerated would throw.
            foreach (var garbage in garbages)
            {
                _source.Remove(garbage);
            }

            foreach (var app in apps)
            {
                var viewModel = _source.FirstOrDefault(vm => vm.App.Id.Equals(app.Id));
                if (viewModel == null)
                {
                    // The Clicked subscription is made only here, once per view model; later
                    // in-place updates of App keep it.
                    viewModel = new AppInstanceViewModel(app);
                    viewModel.Clicked += OnClicked;
                    _source.Add(viewModel);
                }
            }
        }

        private void OnClicked(AppInstanceViewModel vm)
        {
            ItemClicked?.Invoke(vm.App);
        }
    }
}
