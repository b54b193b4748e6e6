/*
 * Lets the user pick one or several lights from the data service's filtered and sorted list and
 * hands the picks to whoever set Finished. A FilteredLightsViewHelper supplies the filter toolbar
 * button, and through IFilteredLightsView it inserts its filter bar into row 1 of the content
 * grid. The list refreshes when the page appears and when the refresh toolbar button is pressed.
 * Selection lives on the list view's cell view models, and the OK button is enabled only while at
 * least one of them is selected. Leaving the page clears identify state on the lights.
 */
using App.Helpers.Lights;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace JaldaLin
{
    public class LightSelectionPage : SelmerelPage, IFilteredLightsView
    {
        private readonly bool _multiSelect;
        private readonly FilteredLightsViewHelper _helper;
        private readonly Grid _content;
        private readonly LightSelectionListView _lightsView;
        private readonly TextButton _okButton;
        /// <summary>
        /// Optional predicate applied on top of the data service's own filtering; null lets every
        /// light through.
        /// </summary>
        private Func<ILight, bool> _filter;

        /// <summary>
        /// Set by the caller to receive the chosen lights when OK is pressed.
        /// </summary>
        public Action<IEnumerable<ILight>> Finished;

        /// <summary>
        /// This is a deferred LINQ query, so each enumeration reads the selection as it is at that
        /// moment, and that includes the sequence passed to Finished.
        /// </summary>
        private IEnumerable<ILight> SelectedLights => _lightsView.Source.Where(x => x.IsSelected).Select(x => x.Light);

        /// <summary>
        /// The constructor is protected, so the page is created through a subclass, which may also
        /// override RefreshLights.
        /// </summary>
        protected LightSelectionPage(Func<ILight, bool> filter = null, bool multiSelect = true)
        {
            _filter = filter;
            _multiSelect = multiSelect;
            _helper = new FilteredLightsViewHelper(this);
            Title = Localization.Current.targets_edit_flow_set_add_lights_headline;

            var filterButton = _helper.CreateFilterButton();
            AddNavigationBarItem(filterButton);
            var refreshButton = new ToolbarButton("toolbar_ic_action_refresh.png");
            refreshButton.Clicked += RefreshButtonHandler;
            AddNavigationBarItem(refreshButton);

            _content = new Grid { Padding = new Thickness(2, 10) };
            // Auto rows with nothing in them take no height. Row 1 holds the filter bar when it is
            // shown, row 3 takes the remaining space for the list, and row 4 holds OK.
            _content.RowDefinitions.Add(new RowDefinition{ Height = GridLength.Auto });
            _content.RowDefinitions.Add(new RowDefinition{ Height = GridLength.Auto });
            _content.RowDefinitions.Add(new RowDefinition{ Height = GridLength.Auto });
            _content.RowDefinitions.Add(new RowDefinition{ Height = GridLength.Star });
            _content.RowDefinitions.Add(new RowDefinition{ Height = SelmerelSizes.StandardHeight });

             var hintLabel = new SelmerelLabel { Text = Localization.Current.targets_edit_flow_set_add_lights, LineBreakMode = LineBreakMode.WordWrap, HorizontalTextAlignment = TextAlignment.Center };
            _content.Children.Add(hintLabel, 0, 0);

            _lightsView = new LightSelectionListView();
            _lightsView.LightSelected += LightSelectedHandler;
            _lightsView.LightLongPress += LightLongPressHandler;
            _lightsView.SetIdentifyHandler += LightSetIdentifyHandler;
            _content.Children.Add(_lightsView, 0, 3);

            _okButton = new TextButton {AutomationId = "light_selection_ok_button", Text=Localization.Current.general_ok, IsEnabled = false};
            _okButton.Clicked += OkButtonHandler;
            _content.Children.Add(_okButton, 0, 4);

            SetContent(_content);
        }

        private void LightSetIdentifyHandler(LightCellViewModelBase vm)
        {
            // The new identify state is the inverse of the pressed light's state and is applied to
            // every listed light. For example, pressing a light that is not identifying turns
            // identify on for all of them.
            var identify = !vm.Light.IsIdentifyActive;
            LightIdentifyHelper.SetIdentifyForLights(_lightsView.Source.Select(l=>l.Light), identify);

            foreach (var lightVm in _lightsView.Source)
            {
                // Each cell refreshes so it shows the identify state that was just set.
                lightVm.Update();
            }
        }
        
        private void LightLongPressHandler(LightCellViewModelBase vm)
        {
            if (!_multiSelect)
            {
                return;
            }

            // Selects every cell when the pressed one was unselected, otherwise clears every cell;
            // ignored in single-select mode.
            var oldSelect = vm.IsSelected;
            foreach (var lightVm in _lightsView.Source)
            {
                lightVm.IsSelected = !oldSelect;
            }
            
            UpdateOkButton();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _helper.Refresh();
        }

        protected override void OnDisappearing()
        {
            LightIdentifyHelper.ClearLights();
            base.OnDisappearing();
        }

        private void LightSelectedHandler(LightCellViewModelBase vm)
        {
            vm.IsSelected = !vm.IsSelected;
            // In single-select mode the loop overrides the toggle above, so the tapped light
            // always ends selected and every other one is cleared.
            if (!_multiSelect)
            {
                foreach (var lightVm in _lightsView.Source)
                {
                    lightVm.IsSelected = lightVm == vm;
                }
            }

            UpdateOkButton();
        }

        private void RefreshButtonHandler()
        {
            RefreshLights();
        }

        public void AddLightsFilterBarLayout(View view)
        {
            _content.Children.Add(view, 0, 1);
        }

        public void RemoveLightsFilterBarLayout(View view)
        {
            _content.Children.Remove(view);
        }

        public virtual void RefreshLights()
        {
            var lights = DataService.Instance.GetFilteredAndSortedLights().Where(l => _filter?.Invoke(l) ?? true);
            _lightsView.RefreshLights(lights);
        }

        private void UpdateOkButton()
        {
            _okButton.IsEnabled = SelectedLights.Any();
        }

        private void OkButtonHandler(object sender, EventArgs e)
        {
            // Guards against an empty selection, in which case Finished is not called.
            if (!SelectedLights.Any())
            {
                System.Diagnostics.Debugger.Break();
                return;
            }
            
            Finished?.Invoke(SelectedLights);
            PassOnControl.OnImportantChanges();
        }
    }
}
