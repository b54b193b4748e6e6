/*
 * Turns the cached state of the selected lights into the aggregated MultiLightData, and then into
 * control state. UpdateData clears _data and adds one value per light to each field, falling back
 * to defaults when no product definition is found. UpdateControls then reads those aggregates,
 * using Same to tell whether all lights agree and Get or Value for the shared value. The
 * constructor and the refresh timer both call UpdateData before UpdateControls, so the controls
 * reflect freshly rebuilt data.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Selmerel.UI.Forms;
using Selmerel.UI.Forms.Resources;
using Xamarin.Forms;
using static Selmerel.AlarmSilentState;

namespace JaldaLin
{
    public partial class MultiLightPage : BaseLightsDetailsPage
    {


        /// <summary>
        /// True only when all three pixel counts agree across the selection. Whether pixel counts
        /// reach the DMX controller, and whether the pixel-dependent controls start active, depend
        /// on it.
        /// </summary>
        private bool SamePixels()
        {
            return _data.PixelCountQuarter.Same && _data.PixelCountHalf.Same && _data.PixelCountAll.Same;
        }

        private int ConvertInputSelect(int value)
        {
            // Decodes the raw value with DmxInputSelect and maps input select 8 to 10. Every other
            // mode passes through unchanged; for example, a raw value decoding to 3 returns 3.
            int inputMode = DmxInputSelect.FromInputSelectRaw(value).InputSelect;
            if (inputMode == 8)
            {
                inputMode = 10;
            }
            return inputMode;
        }

        private PwmData CreatePwmData()
        {
            // isLeo is true only if every selected light is a Leo Fresnel; an empty selection also
            // gives true, because All holds vacuously.
            var isLeo = SelectedLights.All(l => l.IsLeoFresnel());
            return new PwmData(isLeo, _data.PwmHighSpeed.Value, _data.PwmFps.Value, _data.PwmFreq.Value);
        }

        /// <summary>
        /// Set when the first alert is raised, so a page instance reports at most one missing
        /// product even though UpdateData runs on every refresh.
        /// </summary>
        private bool _notFoundProductReported;

        private void ReportNotFoundProduct(ILight light)
        {
            if (!SystemInfo.Current.DeveloperMode)
            {
                return;
            }
            if (_notFoundProductReported)
            {
                return;
            }
            _notFoundProductReported = true;
            var msg = $"Product definition for light with Name:{light.Name} ProdId:{light.ProdId} and HwRev:{light.HwRev} not found!";
            // Posted to the main thread because UpdateData also runs from the refresh timer
            // callback, not only from the constructor.
            Device.BeginInvokeOnMainThread(() =>
            {
                SelmerelNavigation.Current.DisplayAlert(msg);
            });
        }

        private void UpdateData()
        {
            // Cleared first so each call rebuilds the aggregates from scratch and values from an
            // earlier pass do not linger.
            _data.Clear();

            foreach (var sample in SelectedLights)
            {
                var data = _cacheStorage[sample];
                Product product = ProductRepository.GetProduct(sample.ProdId, sample.HwRev);
                bool hasXlr = false;
                // Defaults used when no product definition exists: one pixel in each count, no
                // XLR, and input mode -2. Example: a light with an unknown ProdId contributes
                // 1/1/1, so next to a light whose counts are 4/4/4, SamePixels() becomes false.
                int pixelCountQuarter = 1;
                int pixelCountHalf = 1;
                int pixelCountAll = 1;
                int inputMode = -2;
                var isProductFound = product != null;
                if (!isProductFound)
                {
                    ReportNotFoundProduct(sample);
                }
                if (isProductFound)
                {
                    hasXlr = product.HasXLR;
                    pixelCountQuarter = product.PixelCountQuarter;
                    pixelCountHalf = product.PixelCountHalf;
                    pixelCountAll = product.PixelCountAll;
                    // The input mode is converted only for found products; otherwise the -2
                    // default is kept.
                    inputMode = ConvertInputSelect(data.DmxInputSelect.Value);
                }
                _data.IsProductFound.Add(isProductFound);
                _data.IsArmed.Add(data.IsArmed.Value);
                _data.AlarmSilent.Add(data.AlarmSilent.Value);
                _data.IsIdentified.Add(sample.IsIdentifyActive);
                var isPoweredOn = data.IsPoweredOn.Value;
                // Standby is collected only for powered-on lights, so a powered-off light cannot
                // make the standby aggregate disagree. IsStandby can therefore hold fewer entries
                // than the other fields.
                if (isPoweredOn)
                {
                    _data.IsStandby.Add(data.IsStandby.Value);
                }
                _data.IsPoweredOn.Add(isPoweredOn);
                _data.CrmxPaired.Add(sample.IsCrmxPaired);
                _data.IsCrmxInstalled.Add(sample.IsCrmxInstalled);
                _data.HasXlr.Add(hasXlr);
                _data.AcFailure.Add(data.DmxAcFailure.Value);
                _data.DmxDimmerCurve.Add(data.DmxDimmer.Value);
                _data.DmxFail.Add(data.DmxFail.Value);
                _data.DmxTable.Add(data.DmxTable.Value);
                _data.DmxStrobe.Add(data.DmxStrobe.Value);
                _data.DmxAddress.Add(data.DmxAddress.Value);
                _data.Runtime.Add(data.Runtime.Value);
                _data.DmxInputMode.Add(inputMode);
                _data.PixelCountQuarter.Add(pixelCountQuarter);
                _data.PixelCountHalf.Add(pixelCountHalf);
                _data.PixelCountAll.Add(pixelCountAll);
                _data.DmxPixels.Add(data.DmxPixels.Value);
                _data.TurnBy180.Add(data.TurnBy180.Value);
                _data.IntExtBattMode.Add(data.IntExtBattMode.Value);
                _data.FanMode.Add(data.FanMode.Value);
                _data.FanByDmx.Add(data.FanByDmx.Value);
                _data.EnableBlueModeByIR.Add(data.EnableBlueModeByIR.Value);
                _data.PwmHighSpeed.Add(data.PwmHighSpeed.Value);
                _data.PwmFps.Add(data.PwmFps.Value);
                _data.PwmFreq.Add(data.PwmFreq.Value);
            }
        }

        private void UpdateControls()
        {
            // An exception breaks into an attached debugger and is otherwise swallowed. Controls
            // after the failing step keep their previous state until a later refresh, which runs
            // every timer cycle.
            try
            {
                UpdateControlsImpl();
            }
            catch (Exception)
            {
                Debugger.Break();
            }
        }
        private void UpdateControlsImpl()
        {
            {
                if (_theftAlarmButton.IsVisible)
                {
                    var armed = _data.IsArmed.Get();
                    // The icon and selection change only when they differ from the aggregated
                    // armed state, so the image source is not reloaded on every refresh.
                    if (_theftAlarmButton.IsSelected != armed)
                    {
                        _theftAlarmButton.Source = ResourceHelper.GetImageSource(armed ? "icon_alarm_armed.png" : "icon_alarm_disarmed.png");
                        _theftAlarmButton.IsSelected = armed;
                    }
                }


                var AlarmLockedUpdate = false;
                // Locked means the aggregated AlarmSilent value is AlarmLocked and the lights are
                // armed. It only selects the lock button's text.
                AlarmLockedUpdate = _data.AlarmSilent.Value == AlarmLocked && _data.IsArmed.Get();

                // These three checks match those in CreateGridControls. _lockUIButton is created
                // only when they pass, so any change to one set of checks must be made to the
                // other.
                if (BridgeData.Current.CheckFirmwareVersion_5_14_0())
                {
                    if (SelectedLights.Any(l => l.CheckFirmwareVersion_5_14_0()))
                    {
                        if (SelectedLights.All(l => l.HasTheftAlarm || l.IsNyxWithPowerStation()))
                        {
                            // The lock button is disabled while the theft alarm button is
                            // selected.
                            _lockUIButton.IsEnabled = !_theftAlarmButton.IsSelected;
                            _lockUIButton.Text = AlarmLockedUpdate
                                ? Localization.Current.todo_unlock_control_panel
                                : Localization.Current.todo_lock_control_panel;
                        }
                    }
                }

                // Recomputed on every pass from the lights themselves, not from _data.
                _unbondBluetoothButton.IsVisible = SelectedLights.Any(x => x.BluetoothBonded);

                var state = _data.IsPoweredOn.Get();
                var samePwr = _data.IsPoweredOn.Same;
                // The power button shows only when all lights agree they are off; otherwise the
                // standby button in the same header cell shows. Example: two lights off gives the
                // power button; one on and one off gives the standby button.
                _powerButton.IsVisible = !state & samePwr;
                _standbyButton.IsVisible = !_powerButton.IsVisible;

                if (_standbyButton.IsVisible)
                {
                    _standbyButton.IsSelected = _data.IsStandby.Get();
                }

                _runtimeComboBox.Value = _data.Runtime.Get();
                _identifyButton.IsSelected = _data.IsIdentified.Get();

                // CRMX counts as paired (or installed) when the aggregate is true or the lights
                // disagree. For example, one paired and one unpaired light keeps the unpair button
                // enabled with the unpair text.
                var crmxPaired = _data.CrmxPaired.Get() || !_data.CrmxPaired.Same;
                var crmx = _data.IsCrmxInstalled.Get() || !_data.IsCrmxInstalled.Same;
                _crmxUnpairButton.Text = crmxPaired ? Localization.Current.reset_lights_crmx_unpair : Localization.Current.lights_crmx_not_paired;
                _crmxUnpairButton.IsEnabled = crmxPaired;
                _crmxUnpairButton.IsVisible = crmx;
                // Without product definitions, the input-select combo box is hidden and the input
                // source icons are not refreshed.
                if (_data.IsProductFound.Get())
                {
                    _dmxInputSelectComboBox.IsVisible = true;
                    _dmxController.UpdateInputSourceIcons(_data.HasXlr.Get(), crmx);
                }
                else
                {
                    _dmxInputSelectComboBox.IsVisible = false;
                }





                // When pixel counts differ, the controller gets 1/1/1 and DmxPixels.Different
                // instead of per-light values.
                var pixelsSame = SamePixels();
                var q = 1;
                var h = 1;
                var f = 1;
                var dmxPixels = DmxPixels.Different;
                if (pixelsSame)
                {
                    q = _data.PixelCountQuarter.Get();
                    h = _data.PixelCountHalf.Get();
                    f = _data.PixelCountAll.Get();
                    dmxPixels = _data.DmxPixels.Get();
                }

                _dmxController.SetPixelsCount(q, h, f);
                // DMX data goes in two calls. The first sets only the pixels value and passes -2
                // or an Updating value in every other slot. The second sets all other fields and
                // passes DmxPixels.Updating for pixels.
                _dmxController.UpdateDmxData(
                    -2, dmxPixels, DmxStrobe.Updating, DmxFan.Updating, DmxTable.Updating, -2,
                    DmxFailure.Updating, DmxDimmerCurve.Updating, DmxAcFailure.Updating);

                _dmxController.UpdateDmxData(
                    _data.DmxAddress.Get(), DmxPixels.Updating,
                    _data.DmxStrobe.Get(), _data.FanByDmx.Get(), _data.DmxTable.Get(),
                    _data.DmxInputMode.Get(),
                    _data.DmxFail.Get(), _data.DmxDimmerCurve.Get(), _data.AcFailure.Get());

                if (_turnBy180Control.IsVisible)
                {
                    // Null is passed when the lights disagree; otherwise the shared value is
                    // passed.
                    bool? checkValue = null;
                    if (_data.TurnBy180.Same)
                    {
                        checkValue = _data.TurnBy180.Value;
                    }
                    _turnBy180Control.SetIsToggled(checkValue);
                }

                if (_fresnelBatteryPriorityComboBox.IsVisible)
                {
                    _fresnelBatteryPriorityComboBox.Value = _data.IntExtBattMode.Get();
                }

                if (_fresnelFanModeComboBox.IsVisible)
                {
                    _fresnelFanModeComboBox.Value = _data.FanMode.Get();
                }

                // Same guard as the blue-mode row in CreateGridControls, which requires every
                // light (TrueForAll) to pass. _enableBlueModeButton exists only when both checks
                // pass.
                if (BridgeData.Current.CheckFirmwareVersion_5_14_0())
                {
                    if (SelectedLights.TrueForAll(l => l.CheckFirmwareVersion_5_14_0()))
                    {
                        bool? enableBlueModeCheckValue = null;
                        if (_data.EnableBlueModeByIR.Same)
                        {
                            enableBlueModeCheckValue = _data.EnableBlueModeByIR.Get();
                        }
                        _enableBlueModeButton.SetIsToggled(enableBlueModeCheckValue);
                    }
                }

                if (_pwmButton.IsVisible)
                {
                    // The button receives the shared PWM values plus one agreement flag per field,
                    // so it can tell which parts of a mixed selection differ.
                    var pwm = CreatePwmData();
                    _pwmButton.Update(pwm, _data.PwmHighSpeed.Same, _data.PwmFps.Same, _data.PwmFreq.Same);
                }
            }
        }
    }
}
