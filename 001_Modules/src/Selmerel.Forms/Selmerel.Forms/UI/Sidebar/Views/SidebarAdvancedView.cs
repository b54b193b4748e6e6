/*
 * Sidebar section of advanced light tools: anti-flicker settings, master reset, antenna test and
 * onboard lights. Refresh shows exactly one of the master reset and antenna test buttons,
 * depending on SelmerelPref.talkbackplus. Anti-flicker edits flow from the popup's Changed event
 * into stored preferences and then to the lights, so the next popup opens with the last values.
 */
using System;
using System.Diagnostics;
using Selmerel.Core;
using JaldaLin.Pages;

namespace JaldaLin
{
    public class SidebarAdvancedView : SidebarVerticalStackLayout
    {
        private readonly SidebarButton _antiFlickerButton;
        private readonly SidebarButton _lightsResetMasterButton;
        private readonly SidebarButton _antennaTestButton;
        private readonly SidebarButton _onBoardLightsButton;

        public SidebarAdvancedView()
        {
            _antiFlickerButton = new SidebarButton
            {
                    Text = Localization.Current.antiflicker_title
            };
            _antiFlickerButton.Clicked += AntiFlickerButtonHandler;
           
            _lightsResetMasterButton = new SidebarButton
            {
                    Text = Localization.Current.sidebar_master_reset_lights_title
            };
            _lightsResetMasterButton.Clicked += LightsResetMasterButtonHandler;

            _antennaTestButton = new SidebarButton
            {
                    Text = Localization.Current.sidebar_antenna_test_title
            };
            _antennaTestButton.Clicked += AntennaTestButtonHandler;
            
            _onBoardLightsButton = new SidebarButton {
                Text = Localization.Current.todo_onboard_lights
            };
            _onBoardLightsButton.Clicked += OnBoardLightsButtonHandler;

            Children.Add(_antiFlickerButton);
            Children.Add(_lightsResetMasterButton);
            Children.Add(_antennaTestButton);
            Children.Add(_onBoardLightsButton);
            
            Refresh();
        }

        private async void AntiFlickerButtonHandler(object sender, EventArgs e)
        {
            if (AppModeHelper.CheckForOfflineMode()) return;

            // The popup starts from the stored preferences, with true as the first PwmData
            // argument.
            PwmData nPwmData = new PwmData(true, SelmerelPref.pwm_high_speed, SelmerelPref.antiflicker_fps, SelmerelPref.antiflicker_pwm);

            var popup = new AntiFlickerPopup( nPwmData );
            // The handler is subscribed only while the popup is open and removed after it closes,
            // so reopening never stacks handlers and each change is sent once.
            popup.Changed += AntiFlickerPopupChangedHandler;
            await SelmerelNavigation.Current.ShowPopup(popup);
            popup.Changed -= AntiFlickerPopupChangedHandler;
        }

        /// <summary>
        /// Each change is saved to preferences first and then sent to the lights.
        /// </summary>
        private void AntiFlickerPopupChangedHandler(PwmData data)
        {
            if (!data.HighSpeed.HasValue)
            {
                Debugger.Break();
            }

            // update sidebar config settings
            SelmerelPref.pwm_high_speed  = data.HighSpeed.Value;
            SelmerelPref.antiflicker_fps = data.Fps;
            SelmerelPref.antiflicker_pwm = data.Freq;

            // send the pwm data to the light
            AntiFlickerSender.SendPwm(data);
        }

        private async void LightsResetMasterButtonHandler(object sender, EventArgs e)
        {
            if (AppModeHelper.CheckForOfflineMode()) return;

            var popup = new SidebarMasterResetLightsEntryPopup();
            await SelmerelNavigation.Current.ShowPopup(popup);
        }

        /// <summary>
        /// The antenna test runs only while its description alert is open; Stop follows once the
        /// alert is dismissed.
        /// </summary>
        private async void AntennaTestButtonHandler(object sender, EventArgs e)
        {
            if (AppModeHelper.CheckForOfflineMode()) return;

            AntennaTestSender.Start();
            await SelmerelNavigation.Current.DisplayAlert(Localization.Current.sidebar_antenna_test_description);
            AntennaTestSender.Stop();
        }
        
        /// <summary>
        /// Unlike the other handlers here, this one has no offline check. The page opens only after
        /// the user confirms, and its push is not awaited.
        /// </summary>
        private async void OnBoardLightsButtonHandler(object sender, EventArgs e) {
            bool res = await SelmerelNavigation.Current.CreateAlert().SetMessage(Localization.Current.todo_selmerel_recommendation_pin)
                .DisplayConfirmationOkCancel();

            if(!res) return;

            var page = new OnBoardLightsPage();
            SelmerelNavigation.Current.PushAsync(page);
        }

        /// <summary>
        /// The constructor also runs this, so the initial visibility matches the preference. When
        /// talkbackplus is true, master reset shows and antenna test hides; when it is false, the
        /// reverse.
        /// </summary>
        public void Refresh()
        {
            _lightsResetMasterButton.IsVisible = SelmerelPref.talkbackplus;
            _antennaTestButton.IsVisible = !SelmerelPref.talkbackplus;
        }
    }
}
