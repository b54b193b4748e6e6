/*
 * Decides after each bridge connection whether to flash new firmware, runs the update popup, and
 * records the outcome so the next connection knows whether to ask. The stored
 * remind_box_update_timestamp carries that decision. A value of 0 updates without asking, and -2
 * skips one update and then resets to 0. Any other value asks once its time has passed and skips
 * until then. RunUpload turns a version into a product firmware, shows the update popup through
 * Run, and finally puts the bridge service back online. OnDisconnected and OnConnectedWithVersion
 * expect the main thread and break into the debugger otherwise.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace JaldaLin
{
    public class BridgeUpdateHelper
    {
        private const string TAG = "BridgeUpdate/BridgeUpdateHelper";

        /// <summary>
        /// Returns true when the update may go ahead. -1, stored after a user break, is earlier
        /// than now, so the confirmation popup is shown. Install confirms, and NONE declines
        /// without change. The remaining choices store a new reminder: ReminIn1Hour one hour ahead,
        /// and both Later and RemindIn24Hours one day ahead.
        /// </summary>
        private async Task<bool> ConfirmOrDelayAutoUpdateIfNeeded()
        {
            long remindTimestamp = SelmerelPref.remind_box_update_timestamp;
            Logger.Info(TAG, $"remindBoxUpdateTimestamp:{remindTimestamp}", nameof(ConfirmOrDelayAutoUpdateIfNeeded));
            if (remindTimestamp == 0)
            {
                return true; // auto update confirmation not needed
            }
            if (remindTimestamp == -2)
            {
                SelmerelPref.remind_box_update_timestamp = 0; // disable confirmation for the next fw version
                return false;
            }
            if (!Reminder.Check(SelmerelPref.remind_box_update_timestamp))
            {
                Logger.Info(TAG, "utcNow <= utcRemindTime, return false", nameof(ConfirmOrDelayAutoUpdateIfNeeded));
                return false;
            }
            BridgeUpdateDelay result = await ShowUploadConfirmationPopup();
            Logger.Info(TAG, $"pr:{result}", nameof(ConfirmOrDelayAutoUpdateIfNeeded));
            if (result == BridgeUpdateDelay.Install)
            {
                return true; // auto update CONFIRMED
            }
            if (result == BridgeUpdateDelay.NONE)
            {
                return false;
            }
            SelmerelPref.remind_box_update_timestamp = Reminder.Remind(result == BridgeUpdateDelay.ReminIn1Hour
                    ? TimeSpan.FromHours(1)
                    : TimeSpan.FromDays(1));
            return false;
        }

        /// <summary>
        /// Closes any confirmation popup still open when the bridge disconnects.
        /// </summary>
        public void OnDisconnected()
        {
            Logger.Info(TAG, "", nameof(OnDisconnected));
            if (!SelmerelMainThread.IsMainThread)
            {
                Debugger.Break();
            }
            BridgeUpdateConfirmationPopup popup = SelmerelNavigation.Current.FindFirst<BridgeUpdateConfirmationPopup>();
            SelmerelNavigation.Current.ClosePopup(popup);
        }

        public async void OnConnectedWithVersion()
        {
            Logger.Info(TAG, "", nameof(OnConnectedWithVersion));
            if (!SelmerelMainThread.IsMainThread)
            {
                Debugger.Break();
            }
            SelmerelNavigation.Current.DismissAlert(-3);

            // A still-open reboot popup is closed now that the bridge has reported its version.
            BridgeUpdateRebootPopup rebootPopup = SelmerelNavigation.Current.FindFirst<BridgeUpdateRebootPopup>();
            SelmerelNavigation.Current.ClosePopup(rebootPopup);

            FirmwareVersion version = BridgeUpdateTools.GetLatestVersionForAutoUpdate();
            Logger.Info(TAG, "version:" + version?.VersionStringUser, nameof(OnConnectedWithVersion));
            if (version != null)
            {
                bool confirmed = await ConfirmOrDelayAutoUpdateIfNeeded();
                Logger.Info(TAG, $"confirmed:{confirmed}", nameof(OnConnectedWithVersion));
                // A declined or postponed update clears version, so RunUpload skips flashing and
                // only brings the bridge online.
                if (!confirmed)
                {
                    version = null;
                }
            }
            // RunUpload is called even without a version, so every connection ends here.
            await RunUpload(version, true);
        }

        public async Task UploadSpecificVersion(FirmwareVersion version)
        {
            Logger.Info(TAG, "", nameof(UploadSpecificVersion));
            await RunUpload(version, false);
        }

        /// <summary>
        /// Unlike OnConnectedWithVersion, this path skips the confirmation and reminder check.
        /// </summary>
        public async Task ResumeUpdate()
        {
            Logger.Info(TAG, "", nameof(ResumeUpdate));
            FirmwareVersion version = BridgeUpdateTools.GetLatestVersionForAutoUpdate();
            await RunUpload(version, true);
        }

        /// <summary>
        /// Nothing happens without a current bridge. Without a version, or when updates are
        /// unsupported, it goes straight to GoOnline. A missing product key, product or firmware
        /// returns without going online.
        /// </summary>
        private async Task RunUpload(FirmwareVersion version, bool auto)
        {
            Logger.Info(TAG, "", nameof(RunUpload));
            if (BridgeData.Current.CurrentBridge == null)
            {
                Logger.Info(TAG, "disconnected. return.", nameof(RunUpload));
                return;
            }
            bool online = CoreService.Current.State == CoreServiceState.Online;
            Logger.Info(TAG, $"version:{version}, auto:{auto}, online:{online}", nameof(RunUpload));
            // An online connection is set back to VersionReceived before any update decision.
            if (online)
            {
                CoreService.Current.SetState(CoreServiceState.VersionReceived);
            }
            bool upload = BridgeUpdateTools.CheckIfUpdateSupported();
            Logger.Info(TAG, $"supported:{upload}", nameof(RunUpload));
            if (version != null && upload)
            {
                ProductKey key = BridgeData.Current.GetCurrentBridgeProdKey();
                Logger.Info(TAG, $"prodKey:{key}", nameof(RunUpload));
                if (key.ProdId == 0)
                {
                    Logger.Error(TAG, "prodKey.ProdId == ProductId.NONE", nameof(RunUpload));
                    return;
                }
                Product product = ProductRepository.GetProduct(key.ProdId, key.HwRev);
                if (product == null)
                {
                    Logger.Error(TAG, "product == null", nameof(RunUpload));
                    return;
                }
                Logger.Info(TAG, $"product:{product}", nameof(RunUpload));
                ProductFirmware firmware = product.Firmwares.GetFirmware(version);
                if (firmware == null)
                {
                    Logger.Error(TAG, "firmware == null", nameof(RunUpload));
                    return;
                }
                Logger.Info(TAG, "firmware.version:" + firmware.Version.VersionStringUser, nameof(RunUpload));
                BridgeUpdateResult result = await Run(firmware, auto);
                Logger.Info(TAG, $"Run.result:{result}", nameof(RunUpload));
                // Only UserBreak and Resource resend the init commands and go online; every other
                // result returns here, including Success.
                if (result != BridgeUpdateResult.UserBreak && result != BridgeUpdateResult.Resource)
                {
                    return;
                }
                bool binModeDisable = AppFeatures.Dev.BinModeDisable;

                // A null reply to the init commands only breaks into the debugger; going online
                // continues regardless.
                if (await CoreService.Current.SendInitCommandsAsync(binModeDisable) == null)
                {
                    Debugger.Break();
                }
            }
            Logger.Info(TAG, "go online...", nameof(RunUpload));
            BridgeService.Current.GoOnline();
        }

        /// <summary>
        /// Shows the update popup and stores the outcome. UserBreak sets the reminder to -1 so the
        /// next connection asks again. Success sets it to 0 after an automatic update, or to -2
        /// after a manual one so the next automatic check is skipped once. A Negative answer to the
        /// reboot popup turns Success into PowerCycleTimeout. Any non-empty text for the result is
        /// shown as an alert.
        /// </summary>
        private async Task<BridgeUpdateResult> Run(ProductFirmware firmware, bool auto)
        {
            Logger.Info(TAG, $"version:{firmware.Version}, auto:{auto}", nameof(Run));
            BridgeUpdateResult result = await ShowUploadPopup(firmware);
            Logger.Info(TAG, $"result:{result}", nameof(Run));
            if (result != BridgeUpdateResult.None)
            {
                if (result == BridgeUpdateResult.UserBreak)
                {
                    SelmerelPref.remind_box_update_timestamp = -1;
                }
                else if (result == BridgeUpdateResult.Success)
                {
                    SelmerelPref.remind_box_update_timestamp = auto ? 0 : -2;
                    PopupResult r = await ShowRebootPopup();
                    if (r == PopupResult.Negative)
                    {
                        result = BridgeUpdateResult.PowerCycleTimeout;
                    } 
                }
            }

            string resultString = BridgeUpdateTools.UploadResultToString(result);
            if (!string.IsNullOrEmpty(resultString))
            {
                await SelmerelNavigation.Current.DisplayAlert(resultString);
            }
            return result;
        }

        private async Task<BridgeUpdateDelay> ShowUploadConfirmationPopup()
        {
            Logger.Info(TAG, "", nameof(ShowUploadConfirmationPopup));
            BridgeUpdateConfirmationPopup popup = new BridgeUpdateConfirmationPopup();
            await SelmerelNavigation.Current.ShowPopup(popup);
            BridgeUpdateDelay result = popup.Result;
            Logger.Info(TAG, $"result:{result}", nameof(ShowUploadConfirmationPopup));
            return result;
        }

        /// <summary>
        /// Closes the developer context popup if open. An update popup already on screen makes this
        /// return None without showing a second one, and UpdateResult is read once the new popup
        /// closes.
        /// </summary>
        private async Task<BridgeUpdateResult> ShowUploadPopup(ProductFirmware firmware)
        {
            Logger.Info(TAG, "", nameof(ShowUploadPopup));
            BridgeContextPopup2 info = SelmerelNavigation.Current.FindFirst<BridgeContextPopup2>();
            if (info != null)
            {
                SelmerelNavigation.Current.ClosePopup(info);
            }
            BridgeUpdatePopup updatePopup = SelmerelNavigation.Current.FindFirst<BridgeUpdatePopup>();
            if (updatePopup != null)
            {
                Logger.Error(TAG, "popup != null", nameof(ShowUploadPopup));
                Debugger.Break();
                return BridgeUpdateResult.None;
            }
            updatePopup = new BridgeUpdatePopup(firmware);
            await SelmerelNavigation.Current.ShowPopup(updatePopup);
            return updatePopup.UpdateResult;
        }

        private async Task<PopupResult> ShowRebootPopup()
        {
            Logger.Info(TAG, "", nameof(ShowRebootPopup));
            await Task.Delay(300);
            BridgeUpdateRebootPopup popup = new BridgeUpdateRebootPopup();
            return await SelmerelNavigation.Current.ShowPopup(popup);
        }
    }
}
