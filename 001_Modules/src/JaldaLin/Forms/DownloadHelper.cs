/*
 * Builds download-server URLs for firmware and release notes and manages local firmware folders.
 * Downloads are written under a name ending in ".DOWNLOADED" in the folder for their type.
 * FinalizeDownload later scans those folders, strips the suffix and parses each source.
 * ImportFirmware then deletes older .FR2 files with the same prefix and copies the download to its
 * final name. DownloadItem records one download's URL, destination and outcome.
 */
using System.IO;
using Xamarin.Essentials;
using Selmerel;
using FR2Reader.Info;

namespace JaldaLin
{
    public static class DownloadHelper
    {
        /// <summary>
        /// This marker suffix marks an unfinished import; files carrying it are picked up by
        /// FinalizeDownload.
        /// </summary>
        public static string DOWNLOADED = ".DOWNLOADED";

        private static string _firmwaresUrl
        {
            get { return SelmerelPref.download_server + "/firmwares/"; }
        }

        private static string _xmlUrl
        {
            get { return SelmerelPref.download_server + "/release_notes/xml"; }
        }

        private static string _htmlUrl
        {
            get { return SelmerelPref.download_server + "/release_notes/html"; }
        }

        public static string GetReleaseNotesXmlUrl(string fileName)
        {
            // Path.Combine inserts the platform's directory separator; with '/' and "a.xml", the
            // result is the server address followed by "/release_notes/xml/a.xml".
            return Path.Combine(_xmlUrl, fileName);
        }
        
        public static string GetReleaseNotesHtmlUrl(string fileName)
        {
            return Path.Combine(_htmlUrl, fileName);
        }

        /// <summary>
        /// Example: a Custom type with customCode "X1" and file "f.FR2" yields
        /// firmwares/&lt;directory&gt;/X1/f.FR2. The customCode is ignored for other types or when
        /// null or empty.
        /// </summary>
        public static string GetUrl(FirmwareType type, string file, string customCode = null)
        {
            var isCustom = type == FirmwareType.Custom;
            var directory = type.ToDirectory();
            var url = Path.Combine(_firmwaresUrl, directory);
            if (isCustom && !string.IsNullOrEmpty(customCode))
            {
                url = Path.Combine(url, customCode);
            }
            url = Path.Combine(url, file);

            return url;
        }
        
        private static string GetDirectory(FirmwareType type)
        {
            switch (type)
            {
                case FirmwareType.Current:
                    return SelmerelFileTools.FirmwaresCurrentDirectory;
                case FirmwareType.Last:
                    return SelmerelFileTools.FirmwaresLastDirectory;
                case FirmwareType.Custom:
                case FirmwareType.ImportFile: // an imported file goes to the custom folder (Importer.AddFirmware)
                    return SelmerelFileTools.FirmwaresCustomDirectory;
                // Unknown types break into an attached debugger and return null, which then makes
                // Path.Combine or DirectoryInfo in the callers throw.
                default:
                    System.Diagnostics.Debugger.Break();
                    return null;
            }
        }

        public static string GetDestinationPath(FirmwareSource source)
        {
            var directory = GetDirectory(source.Type);            
            var fileName = FirmwareSourceFactory.GetDownloadedFileName(source);
            // The suffix is appended to whatever name GetDownloadedFileName returns, so stripping
            // it in FinalizeDownload restores that name.
            return Path.Combine(directory, fileName) + DOWNLOADED;
        }
        
        /// <summary>
        /// ImportFile shares the custom folder, so its pending files are found by the Custom pass
        /// and parsed as Custom.
        /// </summary>
        public static void FinalizeDownload()
        {
            FinalizeDownload(FirmwareType.Current);
            FinalizeDownload(FirmwareType.Last);
            FinalizeDownload(FirmwareType.Custom);
        }
        private static void FinalizeDownload(FirmwareType type)
        {
            var directory = GetDirectory(type);
            var info = new DirectoryInfo(directory);
            var files = info.GetFiles("*" + DOWNLOADED);
            foreach (var file in files)
            {
                // Replace removes every occurrence of the suffix, not only the trailing one.
                var fileName = file.Name.Replace(DOWNLOADED, "");
                var source = FirmwareSourceFactory.Parse(type, fileName);
                var renamedFilePath = Path.Combine(directory, fileName);
                ImportFirmware(source, file.FullName, renamedFilePath);
            }
        }

        public static void ImportFirmware(FirmwareSource source, string sourcePath, string target)
        {
            // Every existing .FR2 file with the same prefix in the type's folder is removed first,
            // so only the newly imported firmware remains.
            var deletePattern = source.Prefix + "*.FR2";
            var info = new DirectoryInfo(GetDirectory(source.Type));
            foreach (var file in info.GetFiles(deletePattern))
            {
                File.Delete(file.FullName);
            }
            // The whole file is read into memory. If the write throws, the source file is not
            // deleted and stays for a later FinalizeDownload, but the older files are already
            // gone.
            var bytes = File.ReadAllBytes(sourcePath);
            File.WriteAllBytes(target, bytes);
            File.Delete(sourcePath);
        }

    }

    public class DownloadItem
    {
        public enum States
        {
            None,
            Downloaded,
            Failed
        }

        public string Url { get; set; }
        public string DestinationPath { get; set; }
        public FirmwareSource Source { get; }
        /// <summary>
        /// Stays None until the outcome of the download is recorded.
        /// </summary>
        public States State { get; set; } = States.None;
        public DownloadItem(FirmwareSource source)
        {
            Source = source;
        }

        public string DebugDescription()
        {
            return $"State:{State}, Source:{Source.DebugDescription()}, Url:{Url}, DestinationPath:{DestinationPath}";
        }

    }
}
