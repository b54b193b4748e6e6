/*
 * Asks the user whether to take over a received control file. If the user accepts, it may first
 * make an auto-backup and then starts a full load and overwrite through the splash screen.
 */
using System;
using System.Threading.Tasks;
using Selmerel.Core;

namespace JaldaLin
{
    public static class PassOnControlTaker
    {
        public static async Task<bool> TryTakeControl(string path)
        {
            var now = DateTime.UtcNow;
            var autoBackupTime = DateTimeOffset
                .FromUnixTimeMilliseconds(SelmerelPref.last_autobackup_timestamp)
                .DateTime;
            var hoursDiff = (now - autoBackupTime).TotalHours;
            // A backup is needed if the current setup was never received, if the stored timestamp
            // is 0, or if the last backup is 6 or more hours old; for example, 7 hours ago gives 7
            // >= 6.
            var autoBackupNeeded =
                !SelmerelPref.current_setup_was_received ||
                hoursDiff >= 6 ||
                SelmerelPref.last_autobackup_timestamp == 0;

            var tail = "Received control file! Take control?";
            if (autoBackupNeeded)
            {
                tail += "\nIf you accept the offer, your current settings will be saved automatically.";
            }

            if (!await SelmerelNavigation.Current.DisplayConfirmationAlert(tail))
            {
                return false;
            }

            try
            {
                if (autoBackupNeeded)
                {
                    // The backup runs before StartSplash, so the current settings are saved before
                    // the received file replaces them.
                    BackupManager.CreateAutoBackup();
                }

                var config = new BackupConfig
                {
                    Path = path,
                    LoadMode = BackupMode.All,
                    OverwriteMode = BackupMode.All
                };
                AppNavigation.Current.StartSplash(config);
                // The flag is set only after StartSplash returns, so an exception leaves it
                // unchanged.
                SelmerelPref.current_setup_was_received = true;
            }
            catch (Exception ex)
            {
                await SelmerelNavigation.Current.DisplayAlert(ex.Message);
            }
            // True means the user accepted, even if the backup or the splash start threw and only
            // an alert was shown.
            return true;
        }
    }
}
