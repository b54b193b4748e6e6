/*
 * Drives firmware updates of the connected peripheral through a chain of modal popups. Service
 * callbacks move to the main thread. When a version report arrives, the newest registered firmware
 * is picked if it is newer than the installed one, and the reminder value in
 * SelmerelPref.RemindBoxUpdateTimestamp may suppress or delay it. RunUpload then checks platform
 * support, resolves the firmware and runs the upload, reboot and error popups. Each popup field is
 * non-null only while that popup is open, which lets connect and disconnect callbacks close it.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public class AppPeripheralHelper
    {
        private const string TAG = "PeripheralUpdate/AppPeripheralHelper";
        /// <summary>
        /// Each Show method sets its field before awaiting the popup and clears it afterwards. A
        /// non-null field makes a second call log, break into the debugger and return a fallback
        /// result.
        /// </summary>
        private ConnectFailedPopup _connectFailedPopup;
        private MessagePopup _errorPopup;
        private PeripheralFirmwareUploadPopup _uploadPopup;
        private PeripheralRebootPopup _rebootPopup;
        private PeripheralFirmwareUploadConfirmationPopup _uploadConfirmationPopup;

        private CoreService Service => CoreService.Current;
        private PeripheralFirmwareUploader Uploader => Service.PeripheralUploader;

        /// <summary>
        /// Moves to the main thread before showing the popup, and the returned task is discarded,
        /// so this method returns at once.
        /// </summary>
        public void OnServiceConnectFailed()
        {
            Logger.Info(TAG);
            Device.BeginInvokeOnMainThread(() => ShowConnectFailedPopup());
        }

        /// <summary>
        /// Checks run in a fixed order. A virtual device or an invalid reported version gives
        /// false, and ESP32 or Android gives true with no version check. Any other device needs
        /// installed firmware of at least VersionMinBinModeCorrect_5_7_23; otherwise the too-old
        /// message is shown and awaited before false is returned.
        /// </summary>
        private async Task<bool> CheckIfUpdateSupported()
        {
            //esp32 not need check but if somehow it will connected to lamp hw version handle wrong
            bool esp32 = BridgeData.Current.IsEsp32();

            bool android = Device.RuntimePlatform == Device.Android;
            bool virtualDevice = DeviceInfo.DeviceType == DeviceType.Virtual;
            FirmwareVersion firmwareVersion = CoreService.Current.FirmwareVersion;
            bool versionValid = firmwareVersion.Valid;
            Logger.Info(TAG, $"esp32:{esp32}, android:{android}, virtualDevice:{virtualDevice}, version:{firmwareVersion.VersionStringUser}, versionValid:{versionValid}");

            if (virtualDevice)
            {
                //esp32 generic iphone target
                return false;
            }

            if (!versionValid)
            {
                //virtual devices (esp32 generic iphone target)
                // or without version feedback
                // bypass
                return false;
            }

            if (esp32)
            {
                //have to bypass binary check for ESP32
                //esp32 and psram version compare different
                //ex version is 7.2.29
                return true;
            }

            if (android)
            {
                //Android is good as is
                return true;
            }

            //check
            bool supported = CoreService.Current.FirmwareVersion.CompareTo(BinModeHelper.VersionMinBinModeCorrect_5_7_23) >= 0;
            Logger.Info(TAG, $"supported:{supported}");
            if (supported)
            {
                return true;
            }
            await ShowErrorPopup(Localization.Current.box_update_artfw2old);
            return false;
        }

        /// <summary>
        /// Returns the newest firmware registered for the current bridge product only when the
        /// installed firmware compares lower. It returns null when the product id is NONE, no
        /// product is registered, GetLatest throws or returns null, or the device is already at
        /// that version or above. For example, installed 5.7.20 against latest 5.7.23 gives 5.7.23,
        /// while installed 5.7.23 gives null.
        /// </summary>
        public FirmwareVersion GetLatestVersionForAutoUpdate()
        {
            var prodKey = BridgeData.Current.GetCurrentBridgeProdKey();
            Logger.Info(TAG, $"prodKey:{prodKey}");
            if (prodKey.ProdId == ProductId.NONE)
            {
                Logger.Error(TAG, "prodKey.ProdId == ProductId.NONE");
                return null;
            }

            var product = ProductRepository.GetPeripheralProductForUpdate(prodKey);
            if (product == null)
            {
                Logger.Warn(TAG, "product == null");
                //product not registered yet
                return null;
            }
            Logger.Info(TAG, $"product:{product}");

            FirmwareVersion latestVersion = null;
            try
            {
                latestVersion = product.Firmwares.GetLatest();
                Logger.Info(TAG, "version:" + latestVersion?.VersionStringUser);
            }
            catch (Exception exc)
            {
                Logger.Error(TAG, exc);
            }
            if (latestVersion == null)
            {
                Logger.Warn(TAG, "version == null");
                return null;
            }

            bool upToDate = CoreService.Current.FirmwareVersion.CompareTo(latestVersion) >= 0;
            // Used only in the log line below.
            bool esp32 = BridgeData.Current.IsEsp32();

            var result = latestVersion;
            if (upToDate)
            {
                result = null;
            }

            Logger.Info(TAG, $"version:{latestVersion?.VersionStringUser}, latest:{upToDate}, esp32:{esp32}, result:{result?.VersionStringUser}");
            return result;
        }

        /// <summary>
        /// Reads the stored reminder value. 0 means install without asking, and -2 skips this one
        /// check and resets the value to 0. Any other value is read as a remind time in Unix
        /// milliseconds UTC, so the -1 stored after a user break reads as just before 1970, is
        /// always past, and makes the confirmation popup appear.
        /// </summary>
        private async Task<bool> ConfirmOrDelayAutoUpdateIfNeeded()
        {
            long remindBoxUpdateTimestamp = SelmerelPref.RemindBoxUpdateTimestamp;
            Logger.Info(TAG, $"remindBoxUpdateTimestamp:{remindBoxUpdateTimestamp}");
            if (remindBoxUpdateTimestamp == 0)
            {
                return true;
            }
            if (remindBoxUpdateTimestamp == -2)
            {
                //user selected Retry in last update... do not remind
                SelmerelPref.RemindBoxUpdateTimestamp = 0;
                return false;
            }
            //remindBoxUpdateTimestamp points to need remind
            DateTime utcNow = DateTime.UtcNow;
            // DateTimeOffset.DateTime keeps the UTC clock value, so it compares directly with
            // DateTime.UtcNow.
            DateTime utcRemindTime = DateTimeOffset.FromUnixTimeMilliseconds(SelmerelPref.RemindBoxUpdateTimestamp).DateTime;
            Logger.Info(TAG, "utcNow:" + utcNow.ToString(System.Globalization.CultureInfo.InvariantCulture) 
                + ", utcRemindTime:" + utcRemindTime.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (utcNow <= utcRemindTime)
            {
                //no need to remind, let say you choose remind in 1 day
                Logger.Info(TAG, "utcNow <= utcRemindTime, return false");
                return false;
            }
            // Install confirms, and None declines without changing the stored time. Every other
            // choice stores a new remind time below.
            var pr = await ShowUploadConfirmationPopup();
            Logger.Info(TAG, $"pr:{pr}");
            if (pr == PeripheralFirmwareUploadDelayConfirmation.Install)
            {
                return true;
            }
            if (pr == PeripheralFirmwareUploadDelayConfirmation.None)
            {
                return false;
            }
            //update remindBoxUpdateTimestamp
            TimeSpan addTimeSpan = pr == PeripheralFirmwareUploadDelayConfirmation.ReminIn1Hour ?
                TimeSpan.FromHours(1) : TimeSpan.FromDays(1);
            // ReminIn1Hour adds one hour and any other choice, such as Later, adds one day. For
            // example, choosing the hour at 10:00 UTC makes version reports before 11:00 return
            // false at the time check above.
            SelmerelPref.RemindBoxUpdateTimestamp = new DateTimeOffset(DateTime.UtcNow + addTimeSpan).ToUnixTimeMilliseconds();
            return false;
        }
        
        public void OnServiceVersionReceivedState()
        {
            Logger.Info(TAG);

            Device.BeginInvokeOnMainThread(OnServiceVersionReceivedStateUI);
        }

        /// <summary>
        /// Closing an open reboot popup first ends the wait in ShowRebootPopup. A null version,
        /// meaning none is newer or the user did not confirm, still goes to RunUpload, which then
        /// only runs the support check and goes online.
        /// </summary>
        private async void OnServiceVersionReceivedStateUI()
        {
            _rebootPopup?.CloseOnReboot();

            var version = GetLatestVersionForAutoUpdate();
            Logger.Info(TAG, "version:" + version?.VersionStringUser);
            if (version != null)
            {
                bool confirmed = await ConfirmOrDelayAutoUpdateIfNeeded();
                Logger.Info(TAG, $"confirmed:{confirmed}");
                if (!confirmed)
                {
                    //suppress auto/reminded update
                    version = null;
                }
            }

            await RunUpload(version, true);
        }

        /// <summary>
        /// Manual path: the requested version is uploaded without the reminder check, after the
        /// state is forced to VersionReceived and background workers are stopped. A successful
        /// manual upload stores -2, so the next version report skips its check once.
        /// </summary>
        public async Task UploadSpecificVersion(FirmwareVersion version)
        {
            Logger.Info(TAG);

            Service.SetState(CoreServiceState.VersionReceived);
            Service.StopBackgroundWorkers();

            await RunUpload(version, false);
        }

        /// <summary>
        /// Like UploadSpecificVersion, but it picks the newest version itself and runs as auto, so
        /// a success stores 0.
        /// </summary>
        public async Task ResumeUpdate()
        {
            Logger.Info(TAG);

            Service.SetState(CoreServiceState.VersionReceived);
            Service.StopBackgroundWorkers();

            var version = GetLatestVersionForAutoUpdate();
            await RunUpload(version, true);
        }

        /// <summary>
        /// The support check runs before the null test, so its too-old popup can appear even when
        /// no version is given. Lookup failures return without going online, and so do the None,
        /// Success and Disconnected results. A null version, an unsupported device and every other
        /// result end in GoOnline.
        /// </summary>
        private async Task RunUpload(FirmwareVersion version, bool auto)
        {
            Logger.Info(TAG, $"version:{version}, auto:{auto}");
            var supported = await CheckIfUpdateSupported();
            Logger.Info(TAG, $"supported:{supported}");
            if (version != null && supported)
            {
                var prodKey = BridgeData.Current.GetCurrentBridgeProdKey();
                Logger.Info(TAG, $"prodKey:{prodKey}");
                if (prodKey.ProdId == ProductId.NONE)
                {
                    Logger.Error(TAG, "prodKey.ProdId == ProductId.NONE");
                    return;
                }
                var product = ProductRepository.GetPeripheralProductForUpdate(prodKey);
                if (product == null)
                {
                    Logger.Error(TAG, "product == null");
                    //product not registered yet
                    return;
                }
                Logger.Info(TAG, $"product:{product}");
                var firmware = product.Firmwares.GetFirmware(version);
                if (firmware == null)
                {
                    Logger.Error(TAG, "firmware == null");
                    return;
                }
                Logger.Info(TAG, "firmware.version:" + firmware.Version.VersionStringUser);
                var res = await Run(firmware, auto);
                Logger.Info(TAG, $"Run.result:{res}");
                if (res == PeripheralFirmwareUploadResult.None)
                {
                    //programmatically interrupted
                    return;
                }
                if (res == PeripheralFirmwareUploadResult.Success)
                {
                    return;
                }
                if (res == PeripheralFirmwareUploadResult.Disconnected)
                {
                    //app use bgworkers instead of connecting
                    Logger.Info(TAG, "************** DISCONNECTED ON UPLOAD. RETURN ************");
                    return;
                }
            }
            BridgeService.Current.GoOnline();
        }

        /// <summary>
        /// Closing the connect-failed popup lets ShowConnectFailedPopup resume and clear its field.
        /// </summary>
        public void OnPeripheralConnected()
        {
            Logger.Info(TAG);

            Device.BeginInvokeOnMainThread(new Action(() =>
            {
                _connectFailedPopup?.Close();
            }));
        }

        /// <summary>
        /// Closes the upload and confirmation popups if they are open, and their Show methods then
        /// read whatever result the popup holds.
        /// </summary>
        public void OnPeripheralDisconnected()
        {
            Logger.Info(TAG);

            Device.BeginInvokeOnMainThread(new Action(() =>
            {
                _uploadPopup?.CloseOnServiceDisconnected();
                _uploadConfirmationPopup?.Close();
            }));
        }

        /// <summary>
        /// When Prepare fails, the result stays Resource and no upload popup opens, which leads to
        /// the broken-file message. Only None returns silently, and UserBreak stores -1 so the next
        /// version report asks again.
        /// </summary>
        private async Task<PeripheralFirmwareUploadResult> Run(ProductFirmware firmware, bool auto)
        {
            if (firmware == null)
            {
                Logger.Error(TAG, "firmware == null");
                System.Diagnostics.Debugger.Break();
            }
            Logger.Info(TAG, $"version:{firmware.Version}, auto:{auto}");

            var result = PeripheralFirmwareUploadResult.Resource;
            if (Uploader.Prepare(firmware))
            {
                result = await ShowUploadPopup();
            }

            if (result == PeripheralFirmwareUploadResult.None)
            {
                return result;
            }
            if (result == PeripheralFirmwareUploadResult.UserBreak)
            {
                SelmerelPref.RemindBoxUpdateTimestamp = -1;
                return result;
            }

            // Auto success clears the reminder value to 0, and manual success stores -2. If the
            // reboot popup returns None, a power-cycle message follows.
            if (result == PeripheralFirmwareUploadResult.Success)
            {
                Logger.Info(TAG, $"-------- FINAL:{auto} ----------");
                if (auto)
                {
                    SelmerelPref.RemindBoxUpdateTimestamp = 0;
                }
                else
                {
                    SelmerelPref.RemindBoxUpdateTimestamp = -2;
                }
                var reboot = await ShowRebootPopup();
                if (reboot == PopupResult.None)
                {
                    await ShowErrorPopup(Utils.Esp32OrBox(Localization.Current.box_update_powercycle));
                }
                return result;
            }

            // Every other result, such as Crc or Timeout, is shown as an error message and awaited
            // before returning.
            string s = UploadResultToString(result);
            await ShowErrorPopup(s);
            return result;
        }

        /// <summary>
        /// A second call while the popup is open returns Later, which the caller treats as a
        /// one-day delay.
        /// </summary>
        private async Task<PeripheralFirmwareUploadDelayConfirmation> ShowUploadConfirmationPopup()
        {
            Logger.Info(TAG);
            if (_uploadConfirmationPopup != null)
            {
                Logger.Error(TAG, $"_uploadConfirmationPopup != null");
                System.Diagnostics.Debugger.Break();
                return PeripheralFirmwareUploadDelayConfirmation.Later;
            }

            _uploadConfirmationPopup = new PeripheralFirmwareUploadConfirmationPopup();
            await SelmerelNavigation.Current.ShowPopup(_uploadConfirmationPopup);
            // The result is read after the popup closes, whether the user closed it or
            // OnPeripheralDisconnected did.
            var result = _uploadConfirmationPopup.Result;
            Logger.Info(TAG, $"result:{result}");
            _uploadConfirmationPopup = null;
            return result;
        }

        /// <summary>
        /// Returns None if the popup is already open, and RunUpload treats None as a silent
        /// interruption.
        /// </summary>
        private async Task<PeripheralFirmwareUploadResult> ShowUploadPopup()
        {
            Logger.Info(TAG);
            if (_uploadPopup != null)
            {
                Logger.Error(TAG, $"_uploadPopup != null");
                System.Diagnostics.Debugger.Break();
                return PeripheralFirmwareUploadResult.None;
            }

            _uploadPopup = new PeripheralFirmwareUploadPopup();
            await SelmerelNavigation.Current.ShowPopup(_uploadPopup);
            var result = _uploadPopup.UpdateResult;
            _uploadPopup = null;
            return result;
        }

        /// <summary>
        /// Returns the result of ShowPopup, or Undefined if a reboot popup is already open.
        /// </summary>
        private async Task<PopupResult> ShowRebootPopup()
        {
            Logger.Info(TAG);
            if (_rebootPopup != null)
            {
                Logger.Error(TAG, $"_rebootPopup != null");
                System.Diagnostics.Debugger.Break();
                return PopupResult.Undefined;
            }
            _rebootPopup = new PeripheralRebootPopup();
            var result = await SelmerelNavigation.Current.ShowPopup(_rebootPopup);
            _rebootPopup = null;
            return result;
        }

        /// <summary>
        /// A message that arrives while another error popup is open is dropped after the debugger
        /// break.
        /// </summary>
        private async Task ShowErrorPopup(string message)
        {
            Logger.Info(TAG, $"message:{message}");
            if (_errorPopup != null)
            {
                Logger.Error(TAG, $"_errorPopup != null");
                System.Diagnostics.Debugger.Break();
                return;
            }
            _errorPopup = new MessagePopup
            {
                IsModal = true,
                Message = message,
                Title = Utils.Esp32OrBox(Localization.Current.box_update_header)
            };
            await SelmerelNavigation.Current.ShowPopup(_errorPopup);
            _errorPopup = null;
        }

        private async Task ShowConnectFailedPopup()
        {
            Logger.Info(TAG);
            if (_connectFailedPopup != null)
            {
                Logger.Error(TAG, $"_connectFailedPopup != null");
                System.Diagnostics.Debugger.Break();
                return;
            }
            _connectFailedPopup = new ConnectFailedPopup();
            await SelmerelNavigation.Current.ShowPopup(_connectFailedPopup);
            _connectFailedPopup = null;
        }

        /// <summary>
        /// FileName, Size and Write share the write-error text, and any result not listed falls
        /// back to its enum name.
        /// </summary>
        private string UploadResultToString(PeripheralFirmwareUploadResult result)
        {
            Logger.Info(TAG, $"result:{result}");
            switch (result)
            {
                case PeripheralFirmwareUploadResult.Success:
                    return Localization.Current.general_success;
                case PeripheralFirmwareUploadResult.Resource:
                    return "Broken firmware file";
                case PeripheralFirmwareUploadResult.Crc:
                    return Utils.Esp32OrBox(Localization.Current.box_update_error_crc + "\n" + Localization.Current.box_update_try_again);
                case PeripheralFirmwareUploadResult.FileName:
                case PeripheralFirmwareUploadResult.Size:
                case PeripheralFirmwareUploadResult.Write:
                    return Utils.Esp32OrBox(Localization.Current.box_update_error_write + "\n" + Localization.Current.box_update_try_again);
                case PeripheralFirmwareUploadResult.FlashTest:
                    return "Flash test failed. Try to connect and update again";
                case PeripheralFirmwareUploadResult.Timeout:
                    return Utils.Esp32OrBox(Localization.Current.box_update_error_timeout + "\n" + Localization.Current.box_update_try_again);
                case PeripheralFirmwareUploadResult.UserBreak:
                    return Localization.Current.box_update_userbreak;
                default:
                    return $"{result}";
            }
        }
    }
}
