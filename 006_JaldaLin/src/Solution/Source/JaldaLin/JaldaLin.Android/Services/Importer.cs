/*
 * Receives an incoming file, stores it in the app data folder, and later works out what it is and
 * opens the matching screen. ImportStream writes the data to the import path. CheckForImport moves
 * that file to a processing path, returns to the root page and asks ImportDetector what it holds.
 * It then takes control, opens backup and restore, or offers a firmware choice: a legacy update
 * from the file, or storing it as custom firmware.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace JaldaLin
{
    public static class Importer
    {
        /// <summary>
        /// Any earlier import file is deleted first, so only the latest incoming stream is kept.
        /// </summary>
        public static void ImportStream(Stream stream)
        {
            string path = SelmerelFileTools.GetImportFilePath();
            if (File.Exists(path)) File.Delete(path);

            using (FileStream fileStream = File.Create(path))
            {
                StreamToStream(stream, fileStream);
            }
        }

        /// <summary>
        /// Copies in 1024-byte chunks until Read returns 0, which marks the end of the input.
        /// </summary>
        private static void StreamToStream(Stream inputStream, Stream outputStream)
        {
            int total = 0;
            var buffer = new byte[1024];
            while (true)
            {
                int bytesRead = inputStream.Read(buffer, 0, 1024);
                total += bytesRead;
                if (bytesRead > 0) outputStream.Write(buffer, 0, bytesRead);

                if (bytesRead <= 0) break;
            }
        }

        public static async void CheckForImport()
        {
            string import = SelmerelFileTools.GetImportFilePath();
            string processing = SelmerelFileTools.GetProcessingImportFilePath();

            // Moving the file first means a second call finds no import file and returns at once.
            // Everything after this works on the processing path.
            if (!SelmerelFileTools.MoveFile(import, processing)) return;
            else import = processing;

            await Task.Delay(100);
            await SelmerelNavigation.PopToRootAsync();
            await Task.Delay(100);

            // IsValid needs a backup or a firmware source, so Source is set by the time the last
            // branch runs. IsRuntime is only set for backups.
            var r = ImportDetector.Detect(import);
            if (!ImportDetector.Result.IsValid(r))
            {
                await App.CurrentPage.DisplayAlert(LocalizationTodo.TODO("File is not recognized"));
                return;
            }

            if (r.IsRuntime)
            {
                App.Current.TryTakeControl(import);
            }
            else if (r.IsSettings)
            {
                App.Current.ShowBackupAndRestorePage(import);
            }
            else
            {
                ImportFirmware(r.Source);
            }
        }

        private static void ImportFirmware(FirmwareSource source)
        {
            // Cancel does nothing, and each of the two actions passes the same source on.
            CancelCommand cancel = new CancelCommand(Localization.Current.general_cancel, () => { });

            App.CurrentPage.DisplayActionSheetCommands(
                Localization.Current.general_jaldalin, cancel, null,
                new ActionCommand(LocalizationTodo.TODO("Direct (legacy) update"), () => { ManualFirmwareUpdate(source); }),
                new ActionCommand(LocalizationTodo.TODO("Import (custom) firmware"), () => { AddFirmware(source); }) );
        }

        private static async Task ManualFirmwareUpdate(FirmwareSource source)
        {
            // The legacy update is refused while TalkbackStatus.IsEnabled is true.
            if (TalkbackStatus.IsEnabled)
            {
                await App.CurrentPage.DisplayAlert(LocalizationTodo.TODO("Please deactivate talkback+ first."));
                return;
            }

            Product product = ProductRepository.GetProduct(source.ProdId, source.HwRev);
            ProductFirmware firmware = new ProductFirmware(product, source);
            // source.Value carries the path of the imported file, as ImportDetector sets it.
            firmware.Value = source.Value;

            await SelmerelNavigation.PushAsync(LightsFirmwareUpdateLegacyLoadPage.CreateForFirmware(firmware));
        }

        private static async void AddFirmware(FirmwareSource source)
        {
            if (!await PermissionChecker.CheckStoragePermission()) return;

            Product product = ProductRepository.GetProduct(source.ProdId, source.HwRev);

            // A version equal to the product's last or latest firmware is rejected.
            // Null-conditional access lets a missing entry simply not match.
            var last = product.Firmwares.GetLast();
            var latest = product.Firmwares.GetLatest();
            int versionNumber = source.Version.VersionNumber;
            if (last?.VersionNumber == versionNumber || latest?.VersionNumber == versionNumber)
            {
                await App.CurrentPage.DisplayAlert(LocalizationTodo.TODO("This firmware version already exists."));
                return;
            }

            SelmerelFileTools.EnsureDirectoryExists(SelmerelFileTools.FirmwaresCustomDirectory);

            string name = FirmwareSourceFactory.Generate(source);
            string path = Path.Combine(SelmerelFileTools.FirmwaresCustomDirectory, name);

            // After DownloadHelper.ImportFirmware receives the target path in the custom firmware
            // folder, ProductRepository.Init runs again before success is reported.
            DownloadHelper.ImportFirmware(source, source.Value, path);

            ProductRepository.Init();
            await App.CurrentPage.DisplayAlert(Localization.Current.general_success);
        }
    }
}
