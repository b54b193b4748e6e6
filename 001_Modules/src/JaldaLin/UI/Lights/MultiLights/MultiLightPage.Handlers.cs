/*
 * Event handlers for the multi-light page's controls. Most follow one pattern: write the new value
 * into each selected light's LightCache through ForEachLight, and send one command to every
 * selected UUID through LightCommandSender. The order of these two steps varies between handlers.
 * Reset, CRMX unpair and Bluetooth unbond first await a confirmation alert and return with no side
 * effects if it is declined. Button selection state is flipped here directly, and the timer-driven
 * UpdateControls later overwrites it from the aggregated cache data.
 */
using System;
using Selmerel.UI.Forms;
using Selmerel.UI.Forms.Resources;
using Xamarin.Forms;
using static Selmerel.AlarmSilentState;

namespace JaldaLin
{
    public partial class MultiLightPage : BaseLightsDetailsPage
    {
        /// <summary>
        /// Toggles the button first, so its new selection state is what gets applied to all
        /// selected lights.
        /// </summary>
        private void IdentifyButtonClickedHandler()
        {
            _identifyButton.IsSelected = !_identifyButton.IsSelected;
            LightIdentifyHelper.SetIdentifyForLights(SelectedLights, _identifyButton.IsSelected);
        }

        private void StandbyButtonClickedHandler()
        {
            // Computed from the state before the toggle at the end of the method: a selected
            // (standby) button yields 0 and an unselected one yields 1.
            byte isOn =(byte) (_standbyButton.IsSelected ? 0 : 1);
            LightCommandSender.Standby(SelectedUuids, isOn);
            foreach (var light in SelectedLights)
            {
                // The cache and DataService both receive the inverse of the button's current
                // selection. The button itself is flipped only after the loop, so every light gets
                // the same value.
                var state = !_standbyButton.IsSelected;
                _cacheStorage[light].IsStandby = state;
                DataService.Instance.UpdateLightStandby(light.Uuid, state);

            }
            _standbyButton.IsSelected = !_standbyButton.IsSelected;
        }

        private void PowerButtonClickedHandler()
        {
            // Only switches on. The cache marks every selected light powered on and the power
            // button hides. UpdateControls later decides from the aggregated IsPoweredOn whether
            // it reappears.
            LightCommandSender.Power(SelectedUuids);
            ForEachLight(l => l.IsPoweredOn = true);
            _powerButton.IsVisible = false;
        }

        private async void DmxAutoAddressButtonClickedHandler(object sender, EventArgs e)
        {
            var multiAnalysisPage = new MultiLightAutoAddressPage(SelectedLights);
            await SelmerelNavigation.Current.PushAsync(multiAnalysisPage);
        }

        private async void ResetLightsButtonClickedHandler(object sender, EventArgs e)
        {
            if (!await SelmerelNavigation.Current.CreateAlert().SetTitle(Localization.Current.lights_reset_headline).SetMessage(Localization.Current.lights_reset_text).DisplayConfirmation())
            {
                return;
            }
            // The cache storage is reset before the reset command is sent.
            _cacheStorage.ResetCache();
            LightCommandSender.Reset(SelectedUuids);
        }

        private async void CrmxUnpairButtonHandler(object sender, EventArgs e)
        {
            if (!await SelmerelNavigation.Current.CreateAlert().SetTitle(Localization.Current.lights_crmx_unpair_headline).SetMessage(Localization.Current.lights_crmx_unpair_text).DisplayConfirmation())
            {
                return;
            }
            LightCommandSender.CrmxUnpair(SelectedUuids);
        }

        private async void UnbondBluetoothHandler(object sender, EventArgs e)
        {
            if (!await SelmerelNavigation.Current.CreateAlert().SetTitle("Unbond Bluetooth").SetMessage("Please confirm that you really want to unbond bluetooth of the light(s).").DisplayConfirmation())
            {
                return;
            }
            // After the command, the cache marks each light unbonded and UpdateControls runs at
            // once, so the unbond button's visibility is recomputed without waiting for the
            // refresh timer.
            LightCommandSender.ResetBluetooth(SelectedUuids);
            ForEachLight(l => l.BluetoothBonded = false);
            UpdateControls();
        }

        private async void TheftAlarmButtonClickedHandler()
        {
            // Arming requires the popup to return PopupResult.Third; any other result leaves the
            // alarm unchanged. Disarming happens directly, with no popup.
            if (!_theftAlarmButton.IsSelected)
            {
                var popup = new TheftAlarmPopup();
                var result = await SelmerelNavigation.Current.ShowPopup(popup);
                if (result == PopupResult.Third)
                {
                    SetAlarm(true);
                }
            }
            else
            {
                SetAlarm(false);
            }
        }

        private void SetAlarm(bool isArmed)
        {
            // Sends 1 to arm and 0 to disarm, then mirrors the state into the cache and the button
            // selection.
            LightCommandSender.TheftAlarm(SelectedUuids, isArmed? 1: 0);
            ForEachLight(l => l.IsArmed = isArmed);
            _theftAlarmButton.IsSelected = isArmed;
        }

        private void RuntimeComboBoxValueChangedHandler()
        {
            ForEachLight(l => l.Runtime = _runtimeComboBox.Value);
            LightCommandSender.LedRuntime(SelectedUuids, _runtimeComboBox.Value);
        }

        private async void ShowAntiFlickerPopupHandler(object sender, EventArgs e)
        {
            var data = CreatePwmData();
            var popup = new AntiFlickerPopup(data);
            // The Changed subscription exists only while the popup is shown. It is removed after
            // the awaited ShowPopup returns, so each change inside the popup is sent immediately
            // and none after it closes.
            popup.Changed += AntiFlickerPopupChangedChanged;
            await SelmerelNavigation.Current.ShowPopup(popup);
            popup.Changed -= AntiFlickerPopupChangedChanged;
        }

        private void AntiFlickerPopupChangedChanged(PwmData data)
        {
            LightCommandSender.Pwm(SelectedUuids, data);
            // A null HighSpeed is stored as false in the cache, while the command receives the
            // PwmData as it came from the popup.
            var highspeed = data.HighSpeed ?? false;
            ForEachLight(l =>
            {
                l.PwmHighSpeed = highspeed;
                l.PwmFps = data.Fps;
                l.PwmFreq = data.Freq;
            });
        }

        private void TurnBy180ControlToggledHandler(object sender, EventArgs e)
        {
            var toggled = _turnBy180Control.IsToggled;
            ForEachLight(l=>l.TurnBy180 = toggled);
            LightCommandSender.TurnBy180(SelectedUuids, toggled);
        }

        private void EnableBlueModeByIRToggledHandler(object sender, EventArgs e)
        {
            var toggled = _enableBlueModeButton.IsToggled;
            ForEachLight(l => l.EnableBlueModeByIR = toggled);
            LightCommandSender.EnableBlueModeByIR(SelectedUuids, toggled); 
        }

        private void FresnelBatteryPriorityComboBoxValueChangedHandler()
        {
            var value = _fresnelBatteryPriorityComboBox.Value;
            ForEachLight(l=>l.IntExtBattMode = value);
            LightCommandSender.Fresnel_BatteryPriority(SelectedUuids, value);
        }

        private void FresnelFanModeComboBoxValueChangedHandler()
        {
            var value = _fresnelFanModeComboBox.Value;
            ForEachLight(l=>l.FanMode = value);
            LightCommandSender.Fresnel_FanMode(SelectedUuids, value);
        }

        private void FresnelDmxFanValueChangedHandler(DmxFan fan)
        {
            ForEachLight(l => l.FanByDmx = fan);
            // The cache keeps the full DmxFan value, but the command gets only a flag that is true
            // for DmxFan.Active and false for every other value.
            LightCommandSender.Fresnel_DmxFan(SelectedUuids, fan == DmxFan.Active);
        }

        private void LockUiButtonClickedHandler(object sender, EventArgs e)
        {
            // Passes false when the global preference records the siren state as AlarmLocked and
            // the alarm as armed, and true otherwise. Each click therefore requests the opposite
            // of the lock state held in SelmerelPref, not in the per-selection _data.
            AlarmHelper.SetControlPanelLock(!(SelmerelPref.alarm_siren_state == AlarmLocked && SelmerelPref.alarm_armed), SelectedUuids);
        }
    }
}
