/*
 * Centralizes the app's file paths and a few file helpers. Most paths sit under the
 * Xamarin.Essentials app data folder. Backups go to a jaldalin10 folder, which on Android lies on
 * the external storage that INativeService returns. Generated names carry a minute timestamp plus
 * a random number. The move and copy helpers return false for a missing source and replace an
 * existing target, and clearing a missing folder does nothing.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class SelmerelFileTools
    {
        /// <summary>
        /// On Android, every occurrence of "files" in the app data path is replaced with
        /// "databases"; the database file itself is named selmerel-led.
        /// </summary>
        public static string GetDatabasePath()
        {
            var databasesDir = AppDataDirectory;
            if (Device.RuntimePlatform == Device.Android)
            {
                databasesDir = databasesDir.Replace("files", "databases");

                if (!File.Exists(databasesDir)) Directory.CreateDirectory(databasesDir);
            }

            string name = Path.Combine(databasesDir, "selmerel-led");
            return name;
        }

        private static string AppDataDirectory { get { return Xamarin.Essentials.FileSystem.AppDataDirectory; } }

        /// <summary>
        /// Each read resolves the folder again and creates jaldalin10 under it when missing. On
        /// platforms other than Android it sits in the app data folder.
        /// </summary>
        public static string AppExternalDataDirectory
        {
            get
            {
                string dir = AppDataDirectory;
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    dir = SelmerelContainer.Current.Resolve<INativeService>().GetExternalStorage();
                }

                var path = Path.Combine(dir, "jaldalin10");
                EnsureDirectoryExists(path);
                return path;
            }
        }

        public static string BackupsDirectory { get { return AppExternalDataDirectory; } }

        /// <summary>
        /// Firmware folders stay under the app data folder even on Android, with one subfolder per
        /// FirmwareType as ToDirectory names it.
        /// </summary>
        public static string FirmwaresDirectory { get { return Path.Combine(AppDataDirectory, "jaldalin10", "firmwares"); } }
        public static string FirmwaresCurrentDirectory { get { return Path.Combine(FirmwaresDirectory, FirmwareType.Current.ToDirectory()); } }
        public static string FirmwaresLastDirectory { get { return Path.Combine(FirmwaresDirectory, FirmwareType.Last.ToDirectory()); } }
        public static string FirmwaresCustomDirectory { get { return Path.Combine(FirmwaresDirectory, FirmwareType.Custom.ToDirectory()); } }

        public static string FirmwaresCurrentReleaseNotesFile { get { return Path.Combine(FirmwaresCurrentDirectory, "release_notes.html"); } }
        public static string ReleaseNotesHtml { get { return Path.Combine(AppDataDirectory, "release_notes.html"); } }
        public static string DownloadedReleaseNotesXml { get { return Path.Combine(FirmwaresDirectory, "release_notes.xml"); } }
        public static string DownloadedReleaseNotesHtml { get { return Path.Combine(FirmwaresDirectory, "release_notes_downloaded.html"); } }

        public static string KeypadStoreFile { get { return Path.Combine(AppDataDirectory, "keypad_store.json"); } }

        public static string LoggerFileOutputFile { get { return Path.Combine(AppDataDirectory, "logger_output.txt"); } }

        public static string GetLightLogPathDecompressed(string name) { return Path.Combine(AppDataDirectory, name); }

        /// <summary>
        /// Names take the form name_yyyy_MM_dd_HH_mm_random.extension in the cache folder, so files
        /// made in the same minute differ by their random part.
        /// </summary>
        public static string GenerateCachedFilePath(string name, string extension) { return Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, $"{name}_{GenerateFileName()}.{extension}"); }

        public static string GenerateXmlClassFilePath(string name) { return GenerateCachedFilePath(name, "cs"); }

        /// <summary>
        /// The UTC time is converted to local time and formatted with the invariant culture, so the
        /// digits do not depend on the device locale. The random part is a whole number from 0 to
        /// 16777214, because NextDouble stays below 1 and the cast truncates.
        /// </summary>
        private static string GenerateFileName()
        {
            DateTime dateTime = DateTime.UtcNow;
            dateTime = dateTime.ToLocalTime();
            
            string date = dateTime.ToString("yyyy_MM_dd_HH_mm", CultureInfo.InvariantCulture);

            var rnd = new Random();
            int randomInt = (int)(rnd.NextDouble() * 16777215);       
            return string.Format("{0}_{1}", date, randomInt);
        }

        /// <summary>
        /// Gives giving.jaldalin or taking.jaldalin in the app data folder.
        /// </summary>
        public static string GetPassOnControlPath(bool giving)
        {
            string type = giving ? "giving": "taking";
            return Path.Combine(AppDataDirectory, $"{type}.jaldalin");
        }

        public static string GenerateBackupFilePath() 
        {
            string dir = BackupsDirectory;

            string fileName = GenerateFileName() + ".jaldalin";
            return Path.Combine(dir, fileName);
        }

        /// <summary>
        /// Only the extension is checked; the file contents are not read.
        /// </summary>
        public static bool IsBackupFile(string path) { return path.EndsWith(".jaldalin"); }

        public static string GetImportFilePath() { return  Path.Combine(AppDataDirectory, "import.data"); }
        public static string GetProcessingImportFilePath() { return  Path.Combine(AppDataDirectory, "processing_import.data"); }

        /// <summary>
        /// Returns false when source is missing. Otherwise any existing target is deleted first,
        /// because File.Move with two arguments does not overwrite.
        /// </summary>
        public static bool MoveFile(string source, string target)
        {
            if (!File.Exists(source)) return false;

            if (File.Exists(target)) File.Delete(target);

            File.Move(source, target);

            return true;
        }

        /// <summary>
        /// Deletes every file and subfolder but keeps the folder itself, and ignores a missing
        /// folder.
        /// </summary>
        public static void ClearDirectory(string path)
        {
            if (!Directory.Exists(path)) return;

            var directory = new DirectoryInfo(path);

            foreach (FileInfo file in directory.GetFiles()) file.Delete(); 
            foreach (DirectoryInfo subDirectory in directory.GetDirectories()) subDirectory.Delete(true); 
        }

        /// <summary>
        /// Reads the whole source into memory before writing. With move set, the source is deleted
        /// only after the target has been written.
        /// </summary>
        public static bool CopyFileBytes(string source, string target, bool move)
        {
            if (!File.Exists(source)) return false;

            if (File.Exists(target)) File.Delete(target);

            byte[] bytes = File.ReadAllBytes(source);
            File.WriteAllBytes(target, bytes);

            if (move) File.Delete(source);

            return true;
        }

        public static void EnsureDirectoryExists(string path)
        {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
        }
    }
}
