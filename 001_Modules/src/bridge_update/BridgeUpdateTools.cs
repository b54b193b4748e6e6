/*
 * Static helpers that decide whether a bridge can be auto-updated and to which version, and that
 * turn an update result into text for the user. CheckIfUpdateSupported decides from simulation
 * mode and from whether the installed firmware version is valid. GetLatestVersionForAutoUpdate
 * finds the product for the connected bridge and takes its newest firmware. It returns that
 * firmware only when it is newer than the installed one, and null otherwise. UploadResultToString
 * maps each BridgeUpdateResult to a message, where null means there is nothing to report.
 */
using System;
using Selmerel.Core;
using Xamarin.Essentials;

namespace JaldaLin
{
    public static class BridgeUpdateTools
    {
        private const string TAG = "BridgeUpdate/BridgeUpdateTools";

        //[檢查是否支援自動更新]
        public static bool CheckIfUpdateSupported()
        {
            // The ESP32 and Android flags are only logged; the decision depends on simulation mode
            // and version validity alone.
            bool esp32 = BridgeData.Current.IsEsp32();
            bool android = SystemInfo.Current.IsAndroid;
            bool bridgeSimulation = BridgeData.Current.IsSimulation();
            var version = CoreService.Current.FirmwareVersion;
            bool versionValid = version.Valid;
            Logger.Info(TAG, $"esp32:{esp32}, android:{android}, bridgeSimulation:{bridgeSimulation}, version:{version.VersionStringUser}, versionValid:{versionValid}");
            // A simulated bridge counts as supported even when its version is invalid.
            if (bridgeSimulation)
                return true;
            if (!versionValid)
                return false;
            return true;
        }

        public static FirmwareVersion GetLatestVersionForAutoUpdate()
        {
            var prodKey = BridgeData.Current.GetCurrentBridgeProdKey();
            Logger.Info(TAG, $"prodKey:{prodKey}");
            // Without an identified product no firmware list can be looked up.
            if (prodKey.ProdId == ProductId.NONE)
            {
                Logger.Error(TAG, $"prodKey.ProdId == ProductId.NONE");
                return null;
            }
            var product = ProductRepository.GetProduct(prodKey.ProdId, prodKey.HwRev);
            if (product == null)
            {
                Logger.Warn(TAG, "product == null");
                return null;
            }
            Logger.Info(TAG, $"product:{product}");
            
            FirmwareVersion version = null;
            // A failure while reading the firmware list is logged and treated as if no firmware
            // were found.
            try
            {
                version = product.Firmwares.GetLatest();
                Logger.Info(TAG, $"version:{version?.VersionStringUser}");
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
            }
            
            if (version == null)
            {
                Logger.Warn(TAG, $"version == null");
                return null;
            }
            
            // CompareTo >= 0 means the installed version is the same or newer; for example,
            // installed 5.14.0 against latest 5.14.0 gives latest true and a null result.
            bool latest = CoreService.Current.FirmwareVersion.CompareTo(version) >= 0;
            
            // Read only for the log line.
            bool esp32 = BridgeData.Current.IsEsp32();
            var useVersion = version;
            if (latest)
                useVersion = null;
            Logger.Info(TAG, $"version:{version?.VersionStringUser}, latest:{latest}, esp32:{esp32}, result:{useVersion?.VersionStringUser}");
            return useVersion;
        }

        //[更新結果轉字串]
        public static string UploadResultToString(BridgeUpdateResult result)
        {
            Logger.Info(TAG, $"result:{result}");
            switch (result)
            {
                case BridgeUpdateResult.None:
                // None and Success both give null, meaning there is no error message.
                case BridgeUpdateResult.Success: return null;
                case BridgeUpdateResult.Resource: return "Broken firmware file";
                case BridgeUpdateResult.Crc: return $"{Localization.Current.box_update_error_crc}\n{Localization.Current.bridge_update_try_again}";
                case BridgeUpdateResult.FileName:
                case BridgeUpdateResult.Size:
                // FileName, Size and Write share the localized write-error message.
                case BridgeUpdateResult.Write: return $"{Localization.Current.box_update_error_write}\n{Localization.Current.bridge_update_try_again}";
                case BridgeUpdateResult.IncorrectSize: return "Wifi - Incorrect size error";
                case BridgeUpdateResult.FlashTest: return "Flash test failed. Try to connect and update again";
                case BridgeUpdateResult.Timeout: return $"{Localization.Current.box_update_error_timeout}\n{Localization.Current.bridge_update_try_again}";
                case BridgeUpdateResult.UserBreak: return Localization.Current.box_update_userbreak;
                case BridgeUpdateResult.PowerCycleTimeout: return Localization.Current.bridge_update_powercycle;
                // Any value not listed falls back to its enum name.
                default: return $"{result}";
            }
        }
    }
}
