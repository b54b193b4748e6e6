/*
 * Maps firmware types to server URLs and local folders, and completes finished downloads. The
 * download manager saves each firmware in its type folder with a .DOWNLOADED suffix.
 * FinalizeDownload later finds those files, parses their source from the name without the suffix
 * and imports them, first removing existing .FR2 files with the same prefix.
 */
namespace JaldaLin
{
    using System.Diagnostics;
    using System.IO;

    public static class DownloadHelper
    {
        /// <summary>
        /// Server base shared by all types; the folder part is read from preferences on every
        /// access.
        /// </summary>
        private static string _firmwaresUrl => "update.vendor.example/" + SelmerelPref.ServerFirmwaresFolder + "/";

        public static string GetUrl(FirmwareType type, string file)
        {
            var isCustom = type == FirmwareType.Custom;
            int customCode = SelmerelPref.CustomFirmwareCode;
            // Custom URLs need a custom code, so code 0 gives null, which callers read as no
            // custom step. Example: Custom, code 42, file index.txt joins the base, the Custom
            // folder, 42 and index.txt.
            if (isCustom && customCode == 0)
            {
                return null;
            }

            var folder = type.ToDirectory();
            var path = Path.Combine(_firmwaresUrl, folder);
            if (isCustom)
            {
                path = Path.Combine(path, $"{customCode}");
            }

            path = Path.Combine(path, file);
            return path;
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
                    return SelmerelFileTools.FirmwaresCustomDirectory;

                default:
                    Debugger.Break();
                    return null;
            }
        }

        public static string GetDestinationPath(FirmwareSource source)
        {
            string destFolder = GetDirectory(source.Type);
            string name = FirmwareSourceFactory.GetDownloadedFileName(source);
            // The suffix marks a finished transfer that has not been imported yet;
            // FinalizeDownload strips it off.
            return Path.Combine(destFolder, name) + DOWNLOADED;
        }

        public static string DOWNLOADED = ".DOWNLOADED";

        public static void FinalizeDownload()
        {
            FinalizeDownload(FirmwareType.Current);
            FinalizeDownload(FirmwareType.Last);
            FinalizeDownload(FirmwareType.Custom);
        }

        private static void FinalizeDownload(FirmwareType type)
        {
            string directory = GetDirectory(type);

            var info = new DirectoryInfo(directory);
            FileInfo[] files = info.GetFiles("*" + DOWNLOADED);
            foreach (var fileInfo in files)
            {
                string fileName = fileInfo.Name;
                // Replace removes the suffix wherever it occurs in the name, leaving the final
                // file name.
                fileName = fileName.Replace(DOWNLOADED, "");
                FirmwareSource source = FirmwareSourceFactory.Parse(type, fileName);
                var destinationPath = Path.Combine(directory, fileName);
                ImportFirmware(source, fileInfo.FullName, destinationPath);
            }
        }

        public static void ImportFirmware(FirmwareSource source, string sourcePath, string target)
        {
            // Files sharing the source's prefix are deleted before the new file is written, so
            // they are not kept alongside it.
            string searchString = source.Prefix + "*.FR2";
            string directory = GetDirectory(source.Type);
            var info = new DirectoryInfo(directory);
            FileInfo[] files = info.GetFiles(searchString);
            foreach (var fileInfo in files)
            {
                File.Delete(fileInfo.FullName);
            }

            // Copies the bytes to the target, then deletes the .DOWNLOADED source.
            var bytes = File.ReadAllBytes(sourcePath);
            File.WriteAllBytes(target, bytes);
            File.Delete(sourcePath);
        }
    }
}
