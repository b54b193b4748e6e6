/*
 * Stacks the sidebar sections in display order: the connection view, collapsible accordions for
 * each settings group, an About button and the give and take control buttons. It keeps references
 * to the views that change with app state, so RefreshViews can update them in one pass. It passes
 * itself as ISidebarContainer to the actions and settings views so they can trigger that pass
 * after changing preferences.
 */
using Selmerel.Core;
using JaldaLin.Utilities;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SidebarContainer : StackLayout, ISidebarContainer
    {
        private readonly SidebarConnectionView _connectionView;
        private readonly SidebarMinimumRuntimeView _minimumRuntimeView;
        private readonly SidebarFresnelFanModeView _fresnelFanModeView;
        private readonly SidebarEnterStandbyView _enterStandbyView;
        private readonly SidebarActionsForAllLightsView _actionsForAllLightsView;
        private readonly SidebarAdvancedView _advancedView;
        private readonly SidebarSettingsView _settingsView;

        public SidebarContainer()
        {
            Spacing = SelmerelSizes.Spacing;

            _connectionView = new SidebarConnectionView();
            Children.Add(_connectionView);

            // Each accordion's Content is stored in its field in the same expression, so the field
            // and the shown view are the same instance.
            Children.Add(new AccordionView(Localization.Current.sidebar_minimum_runtime)
            {
                Content = _minimumRuntimeView = new SidebarMinimumRuntimeView()
            });

            Children.Add(new AccordionView(LocalizationTodo.TODO("FAN MODE"))
            {
                Content = _fresnelFanModeView = new SidebarFresnelFanModeView()
            });

            Children.Add(new AccordionView(Localization.Current.sidebar_enter_standby_title)
            {
                Content = _enterStandbyView = new SidebarEnterStandbyView()
            });

            Children.Add(new AccordionView(Localization.Current.sidebar_actions_for_all_lights)
            {
                Content = _actionsForAllLightsView = new SidebarActionsForAllLightsView(this)
            });

            Children.Add(new AccordionView(Localization.Current.sidebar_advanced_actions)
            {
                Content = _advancedView = new SidebarAdvancedView()
            });

            Children.Add(new AccordionView(Localization.Current.sidebar_app_settings)
            {
                Content = _settingsView = new SidebarSettingsView(this)
            });

            // The manuals view is not kept in a field, so RefreshViews never refreshes it.
            Children.Add(new AccordionView(Localization.Current.menu_manuals)
            {
                Content = new SidebarManualsView()
            });

            var aboutButton = new SidebarButton
            {
                Text = AppInfo.ToNext(Localization.Current.sidebar_about)
            };

            // Each click creates and pushes a new AboutPage without awaiting the push.
            aboutButton.Clicked += (a, b) =>
            {
                var page = new AboutPage();
                SelmerelNavigation.Current.PushAsync(page);
            };

            Children.Add(aboutButton);

            // Both control buttons share PassOnControl, and the flag picks the page to push: true
            // gives control, false takes it.
            var buttonGive = new SidebarButton {
                Text = "Give Control",
                Command = new Command(() => {
                    this.PassOnControl(true);
                })
            };
            
            var buttonTake = new SidebarButton {
                Text = "Take Control",
                Command = new Command(() => {
                    this.PassOnControl(false);
                })
            };

            Children.Add(buttonGive);
            Children.Add(buttonTake);
        }

        /// <summary>
        /// Only the connection view is told that the sidebar opened; the other sections update only
        /// through RefreshViews.
        /// </summary>
        public void OnSidebarShown()
        {
            _connectionView.SidebarOpenedHandler();
        }

        public void RefreshViews()
        {
            _connectionView.Refresh();

            _minimumRuntimeView?.Refresh();
            _fresnelFanModeView?.Refresh();
            _enterStandbyView?.Refresh();
            _actionsForAllLightsView?.Refresh();
            _advancedView?.Refresh();
            _settingsView?.Refresh();
        }
        /// <summary>
        /// This is async void, so the button returns at once. Storage permission is checked first,
        /// and if it is denied nothing is pushed and no message is shown here.
        /// </summary>
        private async void PassOnControl(bool giveControl) {
            bool allowed = await PermissionChecker.CheckStoragePermission();
            if (allowed == false)
            {
                return;
            }

            SelmerelPage nextPage;
            if (giveControl == true) {
                nextPage = new PassControlGiverPage();
            } else {
                nextPage = new PassControlTakerPage();
            }

            await SelmerelNavigation.Current.PushAsync(nextPage);
        }
    }
}
