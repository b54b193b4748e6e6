/*
 * Stacks the sidebar's sections. A connection view comes first, then collapsed accordions for
 * runtime, standby, all-light actions, advanced actions, settings and manuals, then an about
 * button and two control-handover buttons. The accordion templates build the section views, and
 * for the refreshable sections the template also stores the view in a field. RefreshViews reaches
 * the connection view directly and the other views only once they exist. Pass-on-control checks
 * storage permission, then Wi-Fi or a backup, then opens the handover page.
 */
using Xamarin.Forms;

using System;

namespace JaldaLin {
    public class SidebarContainer : StackLayout, ISidebarContainer {
        private readonly SidebarConnectionView _connectionView;
        private SidebarMinimumRuntimeView _minimumRuntimeView;
        private SidebarEnterStandbyView _sidebarEnterStandbyView;
        private SidebarAdvancedView _advancedView;
        private SidebarSettingsView _sidebarSettingsView;
        /// <summary>
        /// Kept so that RefreshViews can make the first accordion recompute its height.
        /// </summary>
        private readonly AccordionView _acc1;

        public SidebarContainer() {
            Spacing = App.Sizes.Spacing;

            _connectionView = new SidebarConnectionView();

            Children.Add(_connectionView);

            // The field stays null until the template runs, which is why RefreshViews uses null
            // checks.
            _acc1 = new AccordionView(Localization.Current.sidebar_minimum_runtime, false) {
                ContentTemplate = new DataTemplate(() => _minimumRuntimeView = new SidebarMinimumRuntimeView())
            };

            Children.Add(_acc1);

            AccordionView acc2 = new AccordionView(Localization.Current.sidebar_enter_standby_title, false) {
                ContentTemplate = new DataTemplate(() => _sidebarEnterStandbyView = new SidebarEnterStandbyView())
            };

            Children.Add(acc2);

            // This view and the manuals view are not stored, so RefreshViews never reaches them.
            AccordionView acc3 = new AccordionView(Localization.Current.sidebar_actions_for_all_lights, false) {
                ContentTemplate = new DataTemplate(() => new SidebarAllLightsActionsView())
            };

            Children.Add(acc3);

            AccordionView acc4 = new AccordionView(Localization.Current.sidebar_advanced_actions, false) {
                ContentTemplate = new DataTemplate(() => _advancedView = new SidebarAdvancedView())
            };

            Children.Add(acc4);

            AccordionView acc5 = new AccordionView(Localization.Current.sidebar_app_settings, false) {
                ContentTemplate = new DataTemplate(() => _sidebarSettingsView = new SidebarSettingsView(this))
            };

            Children.Add(acc5);

            AccordionView acc = new AccordionView(Localization.Current.menu_manuals, false) {
                ContentTemplate = new DataTemplate(() => new SidebarManualsView())
            };

            Children.Add(acc);

            SidebarButton about = new SidebarButton {
                Text = Localization.Current.sidebar_about
            };
            about.Clicked += (a, b) => {
                SelmerelNavigation.PushAsync(new AboutPage());
            };
            Children.Add(about);

            SidebarButton giveControl = new SidebarButton {
                Text = "Give Control",
                Command = new Command(() => PassOnControlHandler(true))
            };

            SidebarButton takeControl = new SidebarButton {
                Text = "Take Control",
                Command = new Command(() => PassOnControlHandler(false))
            };
            Children.Add(giveControl);
            Children.Add(takeControl);

        }

        /// <summary>
        /// Passes the sidebar-opened event to the connection view; SelmerelSidebar calls this on
        /// every show.
        /// </summary>
        public void OnSidebarShown() {
            _connectionView.SidebarOpenedHandler();
        }

        public void StartDiscovery() {
            _connectionView.StartDiscovery();
        }

        /// <summary>
        /// Only the connection view is created in the constructor; the other views may still be
        /// null.
        /// </summary>
        public void RefreshViews() {
            _connectionView.Refresh();
            _minimumRuntimeView?.Refresh();
            _sidebarEnterStandbyView?.Refresh();
            _advancedView?.Refresh();
            _sidebarSettingsView?.Refresh();
            _acc1.InvalidateHeight();
        }

		/// <summary>
		/// Giving control (true) writes a backup to the remote pass-on path and hands that path to
		/// the page. Taking control (false) needs Wi-Fi and passes null. A failed backup shows its
		/// message and stops before navigation. Missing storage permission returns silently.
		/// </summary>
		async void PassOnControlHandler(bool giveControl) {
			var permissionStatus = await PermissionChecker.CheckStoragePermission();
			if (!permissionStatus) {
				return;
			}

			if (!Utils.IsWiFiAvalable() && !giveControl) {
				await App.CurrentPage.DisplayAlert("Not connected to Wifi!");
				return;
			}

			string outPath = null;
			if (giveControl) {
				outPath = SelmerelFileTools.GetPassOnControlPath(isRemote: true);

				try {
					BackupManager.CreateBackup(outPath, "Pass On Control", true);
				}
				catch (Exception ex) {
					await App.CurrentPage.DisplayAlert(ex.Message);
					return;
				}
			}

			await SelmerelNavigation.PushAsync(new PassOnControlPage(outPath));
		}
    }
}
