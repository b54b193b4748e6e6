/*
 * Keeps a diagnostics report folder under app data. Screenshots and database snapshots are written
 * there with timestamped names and listed as ReportItem entries in reports.json. The static
 * constructor loads that list before first use, and each change saves the whole list back.
 * ShareReport replaces the final database copy and the log file, zips the folder into the cache
 * directory and opens the system share sheet. Clear empties the log, the folder and the list
 * together.
 */
using SelmerelCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class Reporting
    {
        private const string TAG = "Reporting";
        private const string SCREENSHOT_PREFIX = "screenshot";
        private const string DB_BACKUP_PREFIX = "db-backup";
        private const string DB_SNAPSHOT_PREFIX = "db-snapshot";
        private const string FINAL_DB_SNAPSHOT_PREFIX = "final-db-snapshot";
        private const string LOG_PREFIX = "log";
        /// <summary>
        /// Loaded once by the static constructor and then changed in place. Each method that
        /// changes it calls SaveReports afterwards.
        /// </summary>
        private static List<ReportItem> _reportItems;
        private static readonly string ReportsPath;
        public static string ReportsFolder { get { return Path.Combine(FileSystem.AppDataDirectory, "reports"); } }
        static Reporting()
        {
            // The path and folder must exist before LoadReports reads from them.
            ReportsPath = Path.Combine(ReportsFolder, "reports.json");
            Directory.CreateDirectory(ReportsFolder);

            LoadReports();
        }

        public static List<ReportItem> GetReportItems()
        {
            return _reportItems;
        }

        private static void LoadReports()
        {
            if (File.Exists(ReportsPath))
            {
                var content = File.ReadAllText(ReportsPath);
                _reportItems = JsonConvert.DeserializeObject<List<ReportItem>>(content);
            }
            else
            {
                _reportItems = new List<ReportItem>();
            }
        }

        private static void SaveReports()
        {
            // The whole list is rewritten each time. ReportItem.Source is left out by its
            // JsonIgnore.
            string json = JsonConvert.SerializeObject(_reportItems);
            File.WriteAllText(ReportsPath, json);
        }

        public static async void ShareReport()
        {
            // Saved first so the reports.json inside the zip matches the in-memory list.
            SaveReports();

            var files = Directory.GetFiles(ReportsFolder);
            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file);
                // Earlier final snapshots and logs are deleted so the zip holds only the pair
                // written below. Screenshots, snapshots and XML backups are kept.
                if (fileName.StartsWith(FINAL_DB_SNAPSHOT_PREFIX) || fileName.StartsWith(LOG_PREFIX))
                {
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                }
            }

            var dbFinalFullPath = GetReportFileName(FINAL_DB_SNAPSHOT_PREFIX, "db");
            DataService.Instance.Connection.Backup(dbFinalFullPath);

            var log = Logger.GetContent();
            // An empty log produces no log file.
            if (!string.IsNullOrEmpty(log))
            {
                var logFullPath = GetReportFileName(LOG_PREFIX, "txt");
                File.WriteAllText(logFullPath, log);
            }

            var now = DateTime.Now;
            var dateTimeStr = now.ToString("MM-dd-yyyy-HH:mm:ss", CultureInfo.InvariantCulture);
            // The zip goes to the cache directory, outside ReportsFolder, so later zips do not
            // include it and Clear does not delete it.
            var destFile = Path.Combine(FileSystem.CacheDirectory, $"report-{dateTimeStr}.zip");
            ZipFile.CreateFromDirectory(ReportsFolder, destFile);

            var shareFile = new ShareFile(destFile, "text/plain");

            // On iOS tablets the share sheet gets a small anchor rectangle near the top.
            // Everywhere else Rectangle.Empty is passed.
            await Share.RequestAsync(new ShareFileRequest
            {
                Title = "Share Report",
                File = shareFile,

                PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                    ? new System.Drawing.Rectangle(0, 20, 0, 0)
                    : System.Drawing.Rectangle.Empty
            });
        }

        private static string GetReportFileName(string prefix, string extension)
        {
            var now = DateTime.Now;
            // Names look like prefix-MM-dd-yyyy-HH:mm:ss.extension. Two calls with the same prefix
            // in the same second return the same path.
            var dateTimeStr = now.ToString("MM-dd-yyyy-HH:mm:ss", CultureInfo.InvariantCulture);

            return Path.Combine(ReportsFolder, $"{prefix}-" + dateTimeStr + $".{extension}");
        }

        public static void Clear()
        {
            // ClearDirectory empties the folder, and SaveReports then writes a fresh reports.json
            // with an empty list.
            Logger.Clear();
            SelmerelFileTools.ClearDirectory(ReportsFolder);
            _reportItems.Clear();
            SaveReports();
        }

        public static void LogAppInfo()
        {
            var deviceAddress = AppInstanceFinder.GetDeviceAddress();

            Logger.Info(TAG, "App Version: " + VersionTracking.CurrentVersion);
            Logger.Info(TAG, "Build Version: " + VersionTracking.CurrentBuild);
            Logger.Info(TAG, "Device Manufacturer: " + DeviceInfo.Manufacturer);
            Logger.Info(TAG, $"Idiom: {DeviceInfo.Idiom}");
            Logger.Info(TAG, "Model: " + DeviceInfo.Model);
            Logger.Info(TAG, $"Platform: {DeviceInfo.Platform}");
            Logger.Info(TAG, "System Version: " + DeviceInfo.VersionString);
            Logger.Info(TAG, "DeviceAddress: " + deviceAddress);

            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            Logger.Info(TAG, $"Display: w={mainDisplayInfo.Width}, h={mainDisplayInfo.Height}, d={mainDisplayInfo.Density}");
        }

        public static void TakeScreenshot()
        {
            // Blocks on the native capture task through Result.
            var content = DependencyService.Get<INativeService>().CaptureScreen().Result;
            var screenshotFilePath = GetReportFileName(SCREENSHOT_PREFIX, "jpg");
            File.WriteAllBytes(screenshotFilePath, content);

            // Image holds only the file name. ReportItem.Source rebuilds the full path from
            // ReportsFolder.
            var reportItem = new ReportItem()
            {
                Type = ReportItemType.Image,
                Text = $"{Path.GetFileNameWithoutExtension(screenshotFilePath)}\n",
                Image = Path.GetFileName(screenshotFilePath)
            };
            _reportItems.Add(reportItem);

            SaveReports();
        }

        public static void TakeDbSnapshot()
        {
            //> Create backup
            var backupXmlFilePath = GetReportFileName(DB_BACKUP_PREFIX, "xml");
            var backupDescription = Path.GetFileNameWithoutExtension(backupXmlFilePath);
            // The XML backup is written into the folder but gets no list entry. Only the .db
            // snapshot below is listed.
            BackupManager.CreateBackup(backupXmlFilePath, backupDescription, withRuntime: true);

            //> Create snapshot
            var snapshotFilePath = GetReportFileName(DB_SNAPSHOT_PREFIX, "db");
            DataService.Instance.Connection.Backup(snapshotFilePath);

            // No Image is set, so Source shows the stock database icon for this item.
            var reportItem = new ReportItem()
            {
                Type = ReportItemType.Database,
                Text = $"{Path.GetFileNameWithoutExtension(snapshotFilePath)}\n"
            };
            _reportItems.Add(reportItem);

            SaveReports();
        }
    }
}
