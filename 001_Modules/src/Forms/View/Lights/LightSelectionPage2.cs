/*
 * A second light picker that shows the data service's shared LightVM collection in a
 * CollectionView. Its item template routes taps and long presses to commands on this page. Besides
 * picking, cells can toggle identify, switch power or standby, and open a temperature alert.
 * RefreshLights builds _lights, a filtered copy of the shared collection that holds the same view
 * model instances, clears their IsPicked flags and makes the copy the list's source. Because
 * picked state lives on shared objects, it is also cleared when the page disappears, and OK passes
 * the picked lights to Finished.
 */
using App.Helpers.Lights;
using App.Services;
using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JaldaLin
{
    public class LightSelectionPage2 : SelmerelPage, IFilteredLightsView
    {
        private readonly bool _multiSelect;
        private readonly Grid _content;
        private readonly CollectionView _lightsView;
        private readonly TextButton _okButton;
        /// <summary>
        /// Null until RefreshLights first runs from OnAppearing; the pick, long-press, OK and
        /// disappear handlers all read it.
        /// </summary>
        private ObservableCollection<LightVM> _lights;
        private readonly Func<ILight, bool> _filter;
        
        public Action<IEnumerable<ILight>> Finished;

        public LightSelectionPage2(Func<ILight, bool> filter = null, bool multiSelect = true)
        {
            _filter = filter;
            _multiSelect = multiSelect;
            var helper = new FilteredLightsViewHelper(this);
            Title = Localization.Current.targets_edit_flow_set_add_lights_headline;

            var filterButton = helper.CreateFilterButton();
            AddNavigationBarItem(filterButton);
            var refreshButton = new ToolbarButton("toolbar_ic_action_refresh.png");
            refreshButton.Clicked += RefreshButtonHandler;
            AddNavigationBarItem(refreshButton);

            _content = new Grid { Padding = new Thickness(2, 10) };
            _content.RowDefinitions.Add(new RowDefinition{ Height = GridLength.Auto });
            _content.RowDefinitions.Add(new RowDefinition{ Height = GridLength.Auto });
            _content.RowDefinitions.Add(new RowDefinition{ Height = GridLength.Auto });
            _content.RowDefinitions.Add(new RowDefinition{ Height = GridLength.Star });
            _content.RowDefinitions.Add(new RowDefinition{ Height = SelmerelSizes.StandardHeight });

             var hintLabel = new SelmerelLabel { Text = Localization.Current.targets_edit_flow_set_add_lights, LineBreakMode = LineBreakMode.WordWrap, HorizontalTextAlignment = TextAlignment.Center };
            _content.Children.Add(hintLabel, 0, 0);


            // The template builds one cell per item, and each command receives that item's
            // LightVM.
            _lightsView = new CollectionView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 1 },
                BackgroundColor = Colors.Transparent,

                ItemTemplate = new DataTemplate(() => new LightItemTemplate(new LightToAdditionalInfoConverter())
                {
                    LightSelectedCommand = new Command<LightVM>(LightSelectedCommandHandler),
                    LightLongPressCommand = new Command<LightVM>(LightLongPressCommandHandler),
                    IdentifyLongPressCommand = new Command<LightVM>(IdentifyLongPressCommandHandler),
                    IdentifySelectedCommand = new Command<LightVM>(IdentifySelectedCommandHandler),
                    CellClickedCommand = new Command<LightVM>(CellClickedCommandHandler),
                    StandbyOrPowerOnButtonClickedCommand = new Command<LightVM>(StandByOrPowerClickedHandler),
                    TemperatureClickedCommand = new Command<LightVM>(TemperatureClickedHandler)
                })
            }.Bind(ItemsView.ItemsSourceProperty, nameof(DataService.Instance.LightsVmCollection), source: DataService.Instance);
            _content.Children.Add(_lightsView, 0, 3);

            _okButton = new TextButton {Text=Localization.Current.general_ok, IsEnabled = false};
            _okButton.Clicked += OkButtonHandler;
            _content.Children.Add(_okButton, 0, 4);

            SetContent(_content);
        }
        

        private void TemperatureClickedHandler(LightVM vm)
        {
            LightsUI.ShowLightTemperatureAlert(vm.Light);
        }

        private void StandByOrPowerClickedHandler(LightVM vm)
        {
            // A powered-off light only gets a power command. Otherwise standby is toggled: when
            // IsStandBy is true the code sends 0 and records false, and when it is false it sends
            // 1 and records true.
            if (!vm.IsPoweredOn)
            {
                LightCommandSender.Power(vm.Light.Uuid);
                return;
            }
            
            int standby = vm.IsStandBy ? 0 : 1;
            LightCommandSender.Standby(vm.Light.Uuid, standby);
            // The new standby state is recorded in the data service right after the command is
            // sent.
            DataService.Instance.UpdateLightStandby(vm.Light.Uuid, !vm.IsStandBy);
        }

        private void CellClickedCommandHandler(LightVM vm)
        {
            LightSelectedHandler(vm);
        }

        private static void IdentifySelectedCommandHandler(LightVM vm)
        {
            // Acts on this one light only and flips the view model's flag to match.
            LightIdentifyHelper.SetIdentifyForLight(vm.Light, !vm.IsIdentifyActive);
            vm.IsIdentifyActive = !vm.IsIdentifyActive;
        }

        private void LightSelectedCommandHandler(LightVM vm)
        {
            LightSelectedHandler(vm);
        }

        private static void IdentifyLongPressCommandHandler(LightVM lightVm)
        {
            // The direction comes from the pressed light's model state. The result is applied to
            // every light in the shared collection, not just the filtered ones, and then mirrored
            // onto each view model.
            var identify = !lightVm.Light.IsIdentifyActive;
            var lightVms = DataService.Instance.LightsVmCollection;
            LightIdentifyHelper.SetIdentifyForLights(lightVms.Select(x=>x.Light), identify);

            foreach (var vm in lightVms)
            {
                vm.IsIdentifyActive = identify;
            }
        }

        private void LightLongPressCommandHandler(LightVM vm)
        {
            if (!_multiSelect)
            {
                return;
            }

            // Picks every filtered light when the pressed one was unpicked, otherwise unpicks them
            // all; ignored in single-select mode.
            var oldSelect = vm.IsPicked;
            foreach (var lightVm in _lights)
            {
                lightVm.IsPicked = !oldSelect;
            }
            
            UpdateOkButton();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            RefreshLights();
        }

        protected override void OnDisappearing()
        {
            LightIdentifyHelper.ClearLights();
            // The view models are shared with the data service, so picks are cleared from them
            // rather than left in place.
            UnPickLights();
            base.OnDisappearing();
        }

        private void UnPickLights()
        {
            foreach (var l in _lights)
            {
                l.IsPicked = false;
            }
        }

        private void LightSelectedHandler(LightVM vm)
        {
            vm.IsPicked = !vm.IsPicked;
            // In single-select mode the loop overrides the toggle above, so the tapped light
            // always ends picked and the others unpicked.
            if (!_multiSelect)
            {
                foreach (var lightVm in _lights)
                {
                    lightVm.IsPicked = lightVm == vm;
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

        public void RefreshLights()
        {
            // The new collection copies references, so IsPicked changes made here land on the data
            // service's view models; a null filter keeps every light.
            _lights = new ObservableCollection<LightVM>(DataService.Instance.LightsVmCollection.Where(l => _filter?.Invoke(l.Light) ?? true));

            UnPickLights();
            // Assigning ItemsSource here makes the list show only the filtered copy.
            _lightsView.ItemsSource = _lights;
            UpdateOkButton();
        }

        private void UpdateOkButton()
        {
            _okButton.IsEnabled = _lights.Any(light => light.IsPicked);
        }

        private void OkButtonHandler(object sender, EventArgs e)
        {
            if (!_lights.Any(light => light.IsPicked))
            {
                System.Diagnostics.Debugger.Break();
                return;
            }
            
            // A deferred query over _lights, so it reflects the picks at the moment Finished
            // enumerates it.
            Finished?.Invoke(_lights.Where(light => light.IsPicked).Select(selected => selected.Light));
            PassOnControl.OnImportantChanges();
        }
    }
}
