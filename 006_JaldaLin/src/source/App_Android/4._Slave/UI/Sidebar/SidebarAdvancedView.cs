/*
 * Lists the advanced sidebar actions: anti-flicker settings, a master reset of lights and an
 * antenna test. Each button handler returns early in offline mode. Refresh shows the master reset
 * only while TalkbackStatus is enabled and the antenna test only while it is not; the constructor
 * runs it once.
 */
using Xamarin.Forms;

using System.Diagnostics;

namespace JaldaLin {
    public class SidebarAdvancedView : SidebarVerticalStackLayout {
        private readonly TextButton _antiFlickerButton;
        private readonly TextButton _lightsResetMasterButton;
        private readonly TextButton _antennaTestButton;

        public SidebarAdvancedView() {
            _antiFlickerButton = new SidebarButton {
                Text = Localization.Current.antiflicker_title
            };
            _antiFlickerButton.Clicked += AntiFlickerButtonHandler;

            _lightsResetMasterButton = new SidebarButton {
                Text = Localization.Current.sidebar_master_reset_lights_title
            };
            _lightsResetMasterButton.Clicked += LightsResetMasterButtonHandler;

            _antennaTestButton = new SidebarButton {
                Text = Localization.Current.sidebar_antenna_test_title
            };
            _antennaTestButton.Clicked += AntennaTestButtonHandler;

            Children.Add(_antiFlickerButton);
            Children.Add(_lightsResetMasterButton);
            Children.Add(_antennaTestButton);

            Refresh();
        }

        /// <summary>
        /// Seeds the popup from stored preferences and listens to Changed only while the popup is
        /// shown, so each change is saved and sent at once.
        /// </summary>
        private async void AntiFlickerButtonHandler(object sender, System.EventArgs e) {
            if (AppModeHelper.CheckForOfflineMode()) return;

            PwmData pwmData = new PwmData(
                isHighSpeedVisible: true,
                startHighSpeed: SelmerelPref.PwmHighSpeed,
                startFps: SelmerelPref.AntiflickerFps,
                startFreq: SelmerelPref.AntiflickerPwm
            );

            AntiFlickerPopup popup = new AntiFlickerPopup(pwmData);
            popup.Changed += AntiFlickerPopupChangedHandler;

            await popup.Show(App.CurrentPage);

            popup.Changed -= AntiFlickerPopupChangedHandler;
        }

        /// <summary>
        /// Expects HighSpeed to be set; when it is not, Debugger.Break pauses an attached debugger
        /// before the value is read.
        /// </summary>
        private void AntiFlickerPopupChangedHandler(PwmData data) {
            if (!data.HighSpeed.HasValue) {
                Debugger.Break();
            }

            // Saved before sending, so the preferences match what was last sent to the lights.
            SelmerelPref.PwmHighSpeed = data.HighSpeed.Value;
            SelmerelPref.AntiflickerFps = data.Fps;
            SelmerelPref.AntiflickerPwm = data.Freq;

            AntiFlickerHelper.Send(data);
        }

        private async void LightsResetMasterButtonHandler(object sender, System.EventArgs e) {
            if (AppModeHelper.CheckForOfflineMode()) return;

            SidebarMasterResetLightsEntryPopup popup = new SidebarMasterResetLightsEntryPopup();

            await popup.Show(App.CurrentPage);
        }

        private async void AntennaTestButtonHandler(object sender, System.EventArgs e) {
            if (AppModeHelper.CheckForOfflineMode()) {
                return;
            }

            // The test runs while the description alert is open and stops once the user dismisses
            // it.
            AntennaTestHelper.Start();
            await App.CurrentPage.DisplayAlert(Localization.Current.sidebar_antenna_test_description);
            AntennaTestHelper.Stop();
        }

        /// <summary>
        /// Exactly one of these two buttons is visible at any time; the anti-flicker button is left
        /// visible.
        /// </summary>
        public void Refresh() {
            _lightsResetMasterButton.IsVisible = TalkbackStatus.IsEnabled;
            _antennaTestButton.IsVisible = !TalkbackStatus.IsEnabled;
        }
    }
}
