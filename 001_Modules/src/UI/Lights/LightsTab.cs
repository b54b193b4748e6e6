/*
 * Shows the lights held in DataService's shared LightsVmCollection as a list, with a count label
 * above it and a message label that can cover the whole tab. Each row's template sends taps, long
 * presses, identify, standby or power, and temperature actions to this tab's handlers. These
 * handlers send commands, flip flags on the LightVM, or push a page for one or several lights.
 * Selection is kept on each LightVM, so each selection change is followed by RefreshToolbar, which
 * works out from it which toolbar buttons are visible. Online and data navigation messages both
 * rerun RefreshControls.
 */
using Selmerel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.Markup;
using System.Threading.Tasks;

namespace JaldaLin
{
    public class LightsTab : CoreTab, IFilteredLightsView, INavigationOnlineElement, INavigationDataElement
    {
        readonly ToolbarButton _filterButton;
        readonly FilteredLightsViewHelper _helper;
        SelmerelLabel _lightsCountLabel;
        SelmerelLabel _connectLabel;
        readonly ToolbarButton _magicWandButton;
        readonly ToolbarButton _blackoutButton;
        readonly ToolbarButton _editButton;
        CollectionView _lightsView;
        Grid _layout;
        /// <summary>
        /// Set to true by MagicWand and OnLightClicked just before they push a page. The next
        /// OnAppearing then clears it instead of switching AckReceiver to UI observer mode, so that
        /// mode is left as it is when returning from those pages.
        /// </summary>
        bool _continueFastObserving;

        bool IsConnected => BridgeData.Current.IsConnected;

        /// <summary>
        /// The hint is shown only while connected and the talkbackplus preference is off.
        /// </summary>
        bool IsTalkbackHintVisible => !SelmerelPref.talkbackplus && IsConnected;

        public LightsTab()
        {
            _helper = new FilteredLightsViewHelper(this);
            // The layout is built before the toolbar buttons. The buttons are only handed out
            // later through GetToolbarButtons.
            InitControls();

            _blackoutButton = new ToolbarButton("blackout.png");
            _blackoutButton.Clicked += BlackoutHandler;

            _magicWandButton = new ToolbarButton("toolbar_ic_fa_magic.png");
            _magicWandButton.Clicked += MagicWandWandHandler;

            _filterButton = _helper.CreateFilterButton();

            _editButton = new ToolbarButton("toolbar_ic_action_edit.png")
            {
                AutomationId = "edit_button"
            };
            _editButton.Clicked += EditHandler;
        }

        void InitControls()
        {
            // Row 0 is empty unless the message label covers it. Row 1 holds the count label and
            // any filter bar. Row 2 takes the remaining height for the list.
            _layout = new Grid()
            {
                Padding = new Thickness(0),
                RowSpacing = 10
            };
            _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // The format joins the localized prefix with ": {0}", so a collection with 5 items
            // shows the prefix followed by ": 5".
            _lightsCountLabel = new SelmerelLabel { TextColor = Colors.Silver }.Bind(
                Label.TextProperty,
                "Count",
                stringFormat: Localization.Current.lights_connected_lights + ": {0}",
                source: DataService.Instance.LightsVmCollection);
            _layout.Children_Add(_lightsCountLabel, 0, 1);

            _lightsView = new CollectionView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    ItemSpacing = 1
                },
                BackgroundColor = Colors.Transparent,
                ItemTemplate = new DataTemplate(() => new LightItemTemplate(new LightToAdditionalInfoConverter(), true)
                {
                    LightSelectedCommand = new Command<LightVM>(LightSelectedCommandHandler),
                    LightLongPressCommand = new Command<LightVM>(LightLongPressCommandHandler),
                    IdentifyLongPressCommand = new Command<LightVM>(IdentifyLongPressCommandHandler),
                    IdentifySelectedCommand = new Command<LightVM>(IdentifySelectedCommandHandler),
                    CellClickedCommand = new Command<LightVM>(CellClickedCommandHandler),
                    StandbyOrPowerOnButtonClickedCommand = new Command<LightVM>(StandByOrPowerClickedHandler),
                    TemperatureClickedCommand = new Command<LightVM>(TemperatureClickedHandler)
                })
            };

            // The binding path reads LightsVmCollection from DataService.Instance, so the list
            // follows that property rather than a fixed collection.
            _lightsView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("LightsVmCollection", BindingMode.Default, null, null, null, DataService.Instance));
            _layout.Children_Add(_lightsView, 0, 2);

            var effect = new AllowsSelectionEffect();
            _lightsView.Effects.Add(effect);

            // overlay elements
            _connectLabel = new SelmerelLabel
            {
                Text = Localization.Current.not_connected_dialog_desc,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = SelmerelColors.AccentColor,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(SelmerelSizes.Spacing, 0, SelmerelSizes.Spacing, 0)
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += ConnectLabelClickedHandler;
            _connectLabel.GestureRecognizers.Add(tap);
            _layout.Children_Add(_connectLabel, 0, 0);
            // Spanning all three rows lets the label cover the count and the list when it is
            // visible.
            Grid.SetRowSpan(_connectLabel, 3);

            Content = _layout;
        }

        void TemperatureClickedHandler(LightVM vm)
        {
            LightsUI.ShowLightTemperatureAlert(vm.Light);
        }

        void StandByOrPowerClickedHandler(LightVM vm)
        {
            // A light that is off only gets a power command. Otherwise standby is toggled: state 0
            // is sent when the light is in standby and 1 when it is not, and DataService is then
            // given the inverted flag.
            if (vm.IsPoweredOn == false)
            {
                LightCommandSender.Power(vm.Light.Uuid);
            }
            else
            {
                int state = vm.IsStandBy ? 0 : 1;
                LightCommandSender.Standby(vm.Light.Uuid, state);
                DataService.Instance.UpdateLightStandby(vm.Light.Uuid, !vm.IsStandBy);
            }
        }

        void CellClickedCommandHandler(LightVM vm)
        {
            // While blackout is active, tapping a row configures blackout for that single light
            // instead of opening its page.
            if (Blackout.IsActive)
            {
                Blackout.Configure(new[] { vm.Light }, true);
                return;
            }

            OnLightClicked(vm.Light);
        }

        void IdentifySelectedCommandHandler(LightVM vm)
        {
            // Sends the inverted identify state for this light, then stores the same inverted
            // value on the view model.
            LightIdentifyHelper.SetIdentifyForLight(vm.Light, !vm.IsIdentifyActive);
            vm.IsIdentifyActive = !vm.IsIdentifyActive;
        }

        void LightSelectedCommandHandler(LightVM vm)
        {
            // Flipping selection can change whether the magic wand button shows. The banner is
            // refreshed only while blackout is active.
            vm.IsSelected = !vm.IsSelected;
            RefreshToolbar();
            if (Blackout.IsActive)
            {
                CoreBanner.Update();
            }
        }

        void IdentifyLongPressCommandHandler(LightVM vm)
        {
            // Applies the inverse of this light's identify state to every light in the collection.
            // For example, if this light is identifying, all lights are switched off.
            var enableIdentify = !vm.Light.IsIdentifyActive;
            SetIdentifyForLights(enableIdentify);
        }

        void LightLongPressCommandHandler(LightVM vm)
        {
            // Selects every light when this row is unselected and deselects every light when it is
            // selected.
            SelectLights(!vm.IsSelected);
        }

        public override IEnumerable<SelmerelImageButton> GetToolbarButtons()
        {
            return new[]
            {
                _blackoutButton,
                _magicWandButton,
                _filterButton,
                _editButton
            };
        }

        void RefreshToolbar()
        {
            var connected = IsConnected;

            _blackoutButton.IsVisible = Blackout.IsConfigureVisible && connected;

            // The magic wand needs more selected lights than the limit. In normal mode the limit
            // is 1, so one selected light keeps it hidden (1 > 1 is false) and two show it.
            // Developer mode lowers the limit to 0, so one light is enough. Every button is hidden
            // while disconnected.
            var limit = SystemInfo.Current.DeveloperMode ? 0 : 1;
            var selectedLightsCount = DataService.Instance.LightsVmCollection.Count(light => light.IsSelected);
            _magicWandButton.IsVisible = (!Blackout.IsActive && selectedLightsCount > limit) && connected;

            _filterButton.IsVisible = connected;

            _editButton.IsVisible = connected;
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            // The filter helper is refreshed before the controls, so toolbar visibility is
            // computed afterwards.
            _helper.Refresh();
            RefreshControls();

            if (_continueFastObserving)
            {
                _continueFastObserving = false;
            }
            else
            {
                AckReceiver.Current.SetLightsObserverMode(LightsObserverMode.UI);
            }

            Tiamat.Track(Tiamat.Events.PageLights);

            // Discovery starts one second after every appearance, including returns from pushed
            // pages.
            await Task.Delay(1000);

            DiscoveryHandler();

        }

        async void RefreshControls()
        {
            RefreshToolbar();
            var online = SystemInfo.Current.IsOnline;
            // The count and the list follow the online state directly. The label text and its
            // visibility are set after a short delay.
            _lightsCountLabel.IsVisible = online;
            _lightsView.IsVisible = online;

            await Task.Delay(10);
            _connectLabel.Text = IsTalkbackHintVisible ?
                                 Localization.Current.lights_talkback_hint :
                                 Localization.Current.not_connected_dialog_desc;
            // The label shows when offline or when the hint applies. When the hint applies, its
            // text replaces the not-connected message even if the device is offline.
            _connectLabel.IsVisible = !online || IsTalkbackHintVisible;
        }

        public void RefreshLights()
        {
            // Re-sorts the shared collection, then refreshes the toolbar and banner, which depend
            // on selection.
            DataService.Instance.SortLightsVmCollection();
            RefreshToolbar();
            CoreBanner.Update();
        }

        public void AddLightsFilterBarLayout(View view)
        {
            // Puts the bar in row 1, the same cell as the count label.
            _layout.Children_Add(view, 0, 1);
        }

        public void RemoveLightsFilterBarLayout(View view)
        {
            _layout.Children.Remove(view);
        }

        void ConnectLabelClickedHandler(object sender, EventArgs e)
        {
            SelmerelNavigation.Current.FindFirst<SelmerelCorePage>().ShowSidebar();
            Tiamat.Track(Tiamat.Events.SideBarLights);
        }

        void BlackoutHandler()
        {
            Blackout.ConfigureSelectedLights();
            Tiamat.Track(Tiamat.Events.ButtonBlackout);
        }

        void MagicWandWandHandler()
        {
            MagicWand();
            Tiamat.Track(Tiamat.Events.MagicWand);
        }

        void DiscoveryHandler()
        {
            DiscoverLights();
        }

        void EditHandler()
        {
            // Select all, deselect all and search are always offered. Turning off identify appears
            // only if some light is identifying. The fixture assistant appears only with at least
            // one selected light. Highlighting options appear only when the bridge firmware check
            // passes.
            var sheet = SelmerelNavigation.Current.CreateActionSheet();
            sheet.AddCancel();
            sheet.AddItem(Localization.Current.todo_select_all, () =>
            {
                SelectLights(true);
                Tiamat.Track(Tiamat.Events.SelectAll);
            });

            sheet.AddItem(Localization.Current.todo_deselect_all, () =>
            {
                SelectLights(false);
                Tiamat.Track(Tiamat.Events.DeselectAll);
            });

            if (AnyLightWithIdentifyActive())
            {
                sheet.AddItem(Localization.Current.todo_turn_off_identify, () =>
                {
                    SetIdentifyForLights(false);
                    Tiamat.Track(Tiamat.Events.TurnOffHighlightingLights);
                });
            }

            if (SelectedLightsCount() > 0)
            {
                sheet.AddItem(Localization.Current.todo_fixture_number_assistant, () =>
                {
                    FixtureNumberAssistant();
                    Tiamat.Track(Tiamat.Events.FixtureNumberAssistant);
                });
            }

            sheet.AddItem(Localization.Current.todo_search_new_lights, () =>
            {
                DiscoveryHandler();
                Tiamat.Track(Tiamat.Events.SearchforNewLights);
            });

            if (BridgeData.Current.CheckFirmwareVersion_5_14_0())
            {
                sheet.AddItem(LocalizationTodo.TODO("Highlighting Options"), IdentifyOptionsHandler);
            }

            sheet.Display();
        }

        async void IdentifyOptionsHandler()
        {
            var popup = new IdentifyOptionsPopup();
            await SelmerelNavigation.Current.ShowPopup(popup);
        }

        void MagicWand()
        {
            _continueFastObserving = true;
            // The page receives the list of lights selected at this moment.
            var page = new MultiLightPage(GetSelectedLights());
            SelmerelNavigation.Current.PushAsync(page);
        }

        async void FixtureNumberAssistant()
        {
            var popupPage = new FixtureNumberAssistantPopup(GetSelectedLights());
            await SelmerelNavigation.Current.ShowPopup(popupPage);
            // Re-sorts the lights once the popup has been closed.
            RefreshLights();
        }

        List<ILight> GetSelectedLights()
        {
            // Builds a new list at call time, so later selection changes do not alter a list
            // already handed out.
            return DataService.Instance.LightsVmCollection.
                    Where(x => x.IsSelected).
                    Select(x => x.Light).
                    ToList();
        }

        int SelectedLightsCount()
        {
            return DataService.Instance.LightsVmCollection.
                    Count(x => x.IsSelected);
        }

        void SelectLights(bool select)
        {
            // Sets the flag on every view model first, then refreshes the toolbar and banner once.
            foreach (var item in DataService.Instance.LightsVmCollection)
            {
                item.IsSelected = select;
            }

            RefreshToolbar();
            CoreBanner.Update();
        }

        bool AnyLightWithIdentifyActive()
        {
            return DataService.Instance.LightsVmCollection.Any(vm => vm.Light.IsIdentifyActive);
        }

        void SetIdentifyForLights(bool enabled)
        {
            // Sends identify for all lights in one call, then records the state on each ILight
            // model rather than on the view models.
            var lights = DataService.Instance.LightsVmCollection.Select(x => x.Light).ToList();
            LightIdentifyHelper.SetIdentifyForLights(lights, enabled);

            foreach (var light in lights)
            {
                light.IsIdentifyActive = enabled;
            }
        }

        void DiscoverLights()
        {
            CoreService.Current.DiscoverLights();
        }

        void OnLightClicked(ILight light)
        {
            // Set before the push so that returning from the detail page keeps the current
            // observer mode.
            _continueFastObserving = true;

            var page = new OneLightPage(light);
            SelmerelNavigation.Current.PushAsync(page);
        }

        void INavigationOnlineElement.OnMessage(bool online)
        {
            // Both the online and the data notifications lead to the same visibility and text
            // refresh.
            RefreshControls();
        }

        void INavigationDataElement.OnMessage()
        {
            RefreshControls();
        }
    }
}
