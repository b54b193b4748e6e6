/*
 * Fetches a light's compressed log through FileTransfer.Start, inflates it into a text file and
 * opens the platform share sheet for that file. Run does the steps in order: download, build the
 * path from the light's product id and serial number, decompress over any existing file, then
 * share. Any failure along the way is logged and shown to the user as an alert carrying the
 * exception message; it is not rethrown to the caller.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Selmerel.Core;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public static class FileTransferHelper
    {
        private const string COMMON_LOG_FILENAME = "light-log.txt";
        private const string TAG = "FileTransfer/FileTransferHelper";
        
        public static async Task Run(ILight light)
        {
            // A null light gives uuid 0, and GetFilename then falls back to the common log file
            // name.
            var uuid = light?.Uuid ?? 0;
            Logger.Info(TAG, $"uuid:{uuid} ");

            try
            {
                var buffer = await FileTransfer.Start(uuid);
                if (buffer == null)
                {
                    // Thrown so that the catch below reports this case like any other failure.
                    throw new Exception("buffer is null");
                }

                var path = GetPath(light);
                Logger.Info(TAG, "path:" + path);

                Unzip(buffer, path);
                await ShareFile(path);
            }
            catch (Exception e)
            {
                Logger.Warn(TAG, e);
                await SelmerelNavigation.Current.DisplayAlert("FAILED: " + e.Message);
            }
            finally
            {
                Logger.Info(TAG, $"finally");
            }
        }

        private static void Unzip(byte[] buffer, string path)
        {
            Logger.Info(TAG);
            if (buffer == null)
            {
                System.Diagnostics.Debugger.Break();
            }

            try
            {
                // Removing the old file first means the new log never mixes with an earlier one.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                var decompressedLength = ZipTools.Decompress(buffer, path);
                Logger.Info(TAG, $"decompressedLength:{decompressedLength}");
            }
            catch (Exception e)
            {
                Logger.Error(TAG, e);
                // Rethrown after logging so that Run shows the alert.
                throw;
            }
        }

        private static String GetPath(ILight light)
        {
            var filename = GetFilename(light);
            return SelmerelFileTools.GetLightLogPathDecompressed(filename);
        }
        
        public static async Task ShareFile(string path, string title = null)
        {
            Logger.Info(TAG);
            if (!File.Exists(path))
            {
                throw new Exception("File does not exists.");
            }

            // iOS tablets get an anchor rectangle at (0, 20) for the share popover. All other
            // devices pass an empty rectangle.
            Rect bounds = DeviceInfo.Platform == DevicePlatform.iOS
                          && DeviceInfo.Idiom == DeviceIdiom.Tablet ? new Rect(0, 20, 0, 0) : Rect.Zero;

            // Without a title, the file name minus its extension is used. For example,
            // "12-3456.txt" gives "12-3456".
            await Share.RequestAsync(new ShareFileRequest
            {
                Title = string.IsNullOrEmpty(title) ? Path.GetFileNameWithoutExtension(path) : title,
                File = new ShareFile(path),
                PresentationSourceBounds = new System.Drawing.Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height)
            });
        }

        private static String GetFilename(ILight light)
        {
            // For example, ProdId 12 and SerialNumber 3456 give "12-3456.txt".
            return light != null ? $"{light.ProdId}-{light.SerialNumber}.txt" : COMMON_LOG_FILENAME;
        }
    }
}
