/*
 * Sidebar section of commands sent to all lights: DMX configuration, light reset, theft alarm on,
 * off and stop, and control panel lock and unlock. Every handler first calls
 * AppModeHelper.CheckForOfflineMode and returns when it reports offline, because that helper has
 * already shown the alert. Handlers that change alarm or lock state then ask the whole container
 * to refresh.
 */
using Selmerel.Core;
using Xamarin.Forms;

namespace JaldaLin
{
    public class SidebarActionsForAllLightsView : SidebarVerticalStackLayout
    {
        private readonly ISidebarContainer _container;
        private readonly TextRadioButton _alarmOn;
        private readonly TextRadioButton _alarmOff;
        private readonly SidebarButton _alarmStop;
        private readonly SidebarButton _controlPanelLock;
        private readonly SidebarButton _controlPanelUnLock;

        /// <summary>
        /// The container is kept so handlers can refresh all sidebar sections after changing state.
        /// </summary>
        public SidebarActionsForAllLightsView(ISidebarContainer container)
        {
            _container = container;
            Padding = new Thickness(0, SelmerelSizes.Spacing);

            var buttonDmx = new SidebarButton
            {
                Text = Localization.Current.sidebar_dmx_configuration,
                Command = new Command(DmxHandler)
            };

            var buttonReset = new SidebarButton
            {
                Text = Localization.Current.sidebar_reset_lights_unpair_crmx,
                Command = new Command(ResetLightsHandler)
            };
            
            _alarmOn = new TextRadioButton
            {
                Text = Localization.Current.sidebar_theft_alarm_on,
                Command = new Command(AlarmOnHandler)
            };

            _alarmOff = new TextRadioButton
            {
                Text = Localization.Current.sidebar_theft_alarm_off,
                Command = new Command(AlarmOffHandler)
            };

            _alarmStop = new SidebarButton
            {
                Text = Localization.Current.sidebar_stop_alarm,
                Command = new Command(AlarmStopHandler)
            };
            
            Children.Add(buttonDmx);
            Children.Add(buttonReset);
            Children.Add(_alarmOn);
            Children.Add(_alarmOff);
            Children.Add(_alarmStop);
            
            _controlPanelLock = new SidebarButton
                                    {
                                            Text = Localization.Current.todo_lock_control_panel,
                                            Command = new Command(ControlPanelLockHandler)
                                    };
            
            Children.Add(_controlPanelLock);
        
            _controlPanelUnLock = new SidebarButton
                                      {
                                              Text = Localization.Current.todo_unlock_control_panel,
                                              Command = new Command(ControlPanelUnLockHandler)
                                      };

            Children.Add(_controlPanelUnLock);
            
            Refresh();
        }

        public void Refresh()
        {

        }

        /// <summary>
        /// Refreshes every section through the container, not only this one.
        /// </summary>
        private void RefreshContainer()
        {
            _container.RefreshViews();
        }

        private void DmxHandler()
        {
            if (AppModeHelper.CheckForOfflineMode()) return;

            var page = new DmxConfiguratorPage();
            SelmerelNavigation.Current.PushAsync(page);
        }

        /// <summary>
        /// The popup is shown without awaiting its result.
        /// </summary>
        private void ResetLightsHandler()
        {
            if (AppModeHelper.CheckForOfflineMode()) return;

            var popup = new SidebarResetLightsPopup();
            SelmerelNavigation.Current.ShowPopup(popup);
        }

        /// <summary>
        /// Arming needs sp_radiopin to be nonzero; at 0 it only shows the PIN alert. Otherwise the
        /// theft alarm popup must return Ok before 1 is sent to all lights and alarm_armed is set.
        /// Any other result leaves everything unchanged.
        /// </summary>
        private async void AlarmOnHandler()
        {
            if (AppModeHelper.CheckForOfflineMode()) return;

            if (SelmerelPref.sp_radiopin == 0)
            {
                await SelmerelNavigation.Current.DisplayAlert(Localization.Current.pref_alarm_pin_dialog_desc);
                return;
            }

            var popup = new TheftAlarmPopup();
            var result = await SelmerelNavigation.Current.ShowPopup(popup);
            if(result != PopupResult.Ok) return;

            AlarmHelper.SendTheftAlarmToAll(1);
            SelmerelPref.alarm_armed = true;
            RefreshContainer();
        }

        /// <summary>
        /// Disarming sends 0 at once, with no confirmation, and clears alarm_armed.
        /// </summary>
        private void AlarmOffHandler()
        {
            if (AppModeHelper.CheckForOfflineMode()) return;

            AlarmHelper.SendTheftAlarmToAll(0);
            SelmerelPref.alarm_armed = false;
            RefreshContainer();
        }

        /// <summary>
        /// Sends 2 and refreshes, but leaves alarm_armed as it was.
        /// </summary>
        private void AlarmStopHandler()
        {
            if (AppModeHelper.CheckForOfflineMode()) return;

            AlarmHelper.SendTheftAlarmToAll(2);
            RefreshContainer();
        }
        
        /// <summary>
        /// The lock is set and the sidebar refreshed before the confirmation alert appears, so the
        /// alert only reports a change already made.
        /// </summary>
        private async void ControlPanelLockHandler()
        {if (AppModeHelper.CheckForOfflineMode()) return;
            
            AlarmHelper.SetControlPanelLock(true);
            RefreshContainer();
            await SelmerelNavigation.Current.DisplayAlert(LocalizationTodo.TODO("Control panel locked"));
        }
        /// <summary>
        /// Same order as locking: unlock, refresh, then show the alert.
        /// </summary>
        private async void ControlPanelUnLockHandler()
        {
            if (AppModeHelper.CheckForOfflineMode()) return;

            AlarmHelper.SetControlPanelLock(false);
            RefreshContainer();
            await SelmerelNavigation.Current.DisplayAlert(LocalizationTodo.TODO("Control panel unlocked"));
        }
    }
}
