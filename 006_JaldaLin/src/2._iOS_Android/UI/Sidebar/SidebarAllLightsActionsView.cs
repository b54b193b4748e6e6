/*
 * Shows the actions that apply to every light at once: opening DMX configuration, resetting or
 * unpairing lights, arming or disarming the theft alarm and stopping an alarm. The armed state
 * lives in SelmerelPref.alarm_armed, and IsArmed keeps the two alarm radio buttons in step with
 * it. Each action first calls AppModeHelper.CheckForOfflineMode, which shows an alert and makes
 * the action return when the bridge is not connected. Arming goes through TheftAlarmPopup, and the
 * arm command is sent to all lights only when that popup returns OK.
 */
using Xamarin.Forms;

namespace JaldaLin {
    public class SidebarAllLightsActionsView : Grid {
        private TextRadioButton _alarmOnButton;
        private TextRadioButton _alarmOffButton;

        /// <summary>
        /// Reading goes straight to the preference. Setting it also selects one button and clears
        /// the other, so it can only be set after the constructor has created both buttons.
        /// </summary>
        public bool IsArmed {
            get => SelmerelPref.alarm_armed;
            set {
                SelmerelPref.alarm_armed = value;
                _alarmOnButton.IsSelected = value;
                _alarmOffButton.IsSelected = !value;
            }
        }

        public SidebarAllLightsActionsView() {
            Padding = new Thickness(0, SelmerelSizes.Spacing);
            RowSpacing = SelmerelSizes.Spacing;
            ColumnSpacing = SelmerelSizes.Spacing;

            // No column definitions are given, so the grid takes its columns from the children.
            // Only the stop button uses column 1, next to the off button in row 3, while the
            // buttons in the other rows span both columns.
            RowDefinitions = new RowDefinitionCollection {
                new RowDefinition { Height = SelmerelSizes.StandardHeight },
                new RowDefinition { Height = SelmerelSizes.StandardHeight },
                new RowDefinition { Height = SelmerelSizes.StandardHeight },
                new RowDefinition { Height = SelmerelSizes.StandardHeight },
            };

            _alarmOnButton = new TextRadioButton {
                Text = Localization.Current.sidebar_theft_alarm_on,
                Command = new Command(AlarmOnCommandHandler),
                IsSelected = IsArmed,
                FontSize = SelmerelSizes.SidebarButtonFontSize
            };

            _alarmOffButton = new TextRadioButton {
                Text = Localization.Current.sidebar_theft_alarm_off,
                Command = new Command(OffAlarmCommandHandler),
                IsSelected = !IsArmed,
                FontSize = SelmerelSizes.SidebarButtonFontSize
            };

            TextButton allLightsDmxButton = GetTextButton(Localization.Current.sidebar_dmx_configuration, AllLightsDmxCommandHandler);
            TextButton allLightsResetButton = GetTextButton(Localization.Current.sidebar_reset_lights_unpair_crmx, ResetLightsCommandHandler);

            Children.Add(allLightsDmxButton, 0, 0);
            Children.Add(allLightsResetButton, 0, 1);
            Children.Add(_alarmOnButton, 0, 2);
            Children.Add(_alarmOffButton, 0, 3);
            Children.Add(GetTextButton(Localization.Current.sidebar_stop_alarm, StopAlarmHandler), 1, 3);

            SetColumnSpan(allLightsDmxButton, 2);
            SetColumnSpan(allLightsResetButton, 2);
            SetColumnSpan(_alarmOnButton, 2);
        }

        /// <summary>
        /// Every plain button here is a SidebarButton whose Command wraps the given handler.
        /// </summary>
        private TextButton GetTextButton(string text, System.Action handler) => new SidebarButton {
            Text = text,
            Command = new Command(handler)
        };

        private void StopAlarmHandler() {
            StopAlarmCommandHandler(2);
        }

        /// <summary>
        /// Even offline, the stored state is cleared and the buttons switch to off, because the
        /// offline check only guards the send.
        /// </summary>
        private void OffAlarmCommandHandler() {
            StopAlarmCommandHandler(0);
            IsArmed = false;
        }

        private void StopAlarmCommandHandler(int value) {
            if (!AppModeHelper.CheckForOfflineMode()) {
                LightCommandHelper.SendAlarmCommandToAll(value);
            }
        }

        private async void AlarmOnCommandHandler() {
            if (AppModeHelper.CheckForOfflineMode()) return;

            // A stored PIN of 0 shows the PIN alert instead of opening the setup popup.
            if (SelmerelPref.sp_radiopin == 0) {
                await SelmerelNavigation.Current.DisplayAlert(Localization.Current.pref_alarm_pin_dialog_desc);
                return;
            }

            TheftAlarmPopup popup = new TheftAlarmPopup();
            PopupResult result = await SelmerelNavigation.Current.ShowPopup(popup);

            if (result != PopupResult.OK) {
                return;
            }

            // The popup's OK handler has already saved the settings and the armed flag; setting
            // IsArmed here also moves the radio selection to on.
            LightCommandHelper.SendAlarmCommandToAll(1);
            IsArmed = true;
        }

        private void AllLightsDmxCommandHandler() {
            if (AppModeHelper.CheckForOfflineMode()) return;

            SelmerelNavigation.Current.PushAsync(new DmxConfiguratorPage());
        }

        private void ResetLightsCommandHandler() {
            if (AppModeHelper.CheckForOfflineMode()) return;

            SidebarResetLightsPopup popup = new SidebarResetLightsPopup();
            SelmerelNavigation.Current.ShowPopup(popup);
        }
    }
}
