using System;
using System.IO;
using System.Threading.Tasks;
using Selmerel;

using Xamarin.Forms;

namespace JaldaLin
{
    public class Importer : IImporter
    {
        /// <summary>
        /// Any file already at the import path is deleted first, so only the most recent stream is
        /// kept.
        /// </summary>
        public void ImportStream(Stream stream)
        {
            var filePath = SelmerelFileTools.GetImportFilePath();

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            using (var fileStream = File.Create(filePath))
            {
                StreamToStream(stream, fileStream);
            }
        }

        /// <summary>
        /// Copies in 1024-byte chunks until Read returns 0, which marks the end of the stream.
        /// Short reads are written as they are.
        /// </summary>
        private void StreamToStream(Stream inputStream, Stream outputStream)
        {
            var totalBytes = 0;
            var buffer = new byte[1024];
            Int32 bytesRead;
            do
            {
                bytesRead = inputStream.Read(buffer, 0, 1024);
                totalBytes += bytesRead;
                if (bytesRead > 0)
                {
                    outputStream.Write(buffer, 0, bytesRead);
                }
            } while (bytesRead > 0);
        }

        /// <summary>
        /// Processing only continues if the pending import could be moved to the processing path.
        /// Working on the moved file keeps a new ImportStream call from replacing the file while it
        /// is in use.
        /// </summary>
        public async void CheckForImport()
        {
            var import = SelmerelFileTools.GetImportFilePath();
            var import2 = SelmerelFileTools.GetProcessingImportFilePath();
            if (!SelmerelFileTools.MoveFile(import, import2))
            {
                return;
            }
            import = import2;

            // Navigation is reset to the root, with short pauses around it, before any import UI
            // is shown.
            await Task.Delay(100);
            await SelmerelNavigation.Current.PopToRootAsync();
            await Task.Delay(100);

            // Settings backups open backup and restore, runtime backups go to control take-over,
            // and firmware files get the action sheet.
            var result = ImportDetector.Detect(import);
            if (!ImportDetector.Result.IsValid(result))
            {
                await SelmerelNavigation.Current.DisplayAlert(Localization.Current.todo_file_is_not_recognized);
                return;
            }

            if (result.IsRuntime)
            {
                await PassOnControlTaker.TryTakeControl(import);
            }
            else if (result.IsSettings)
            {
                BackupUI.ShowBackupAndRestorePage(import);
            }
            else
            {
                ImportFirmware(result.Source);
            }
        }

        /// <summary>
        /// The user chooses between flashing this file directly and adding it to the custom
        /// firmware list.
        /// </summary>
        private void ImportFirmware(FirmwareSource source)
        {
            SelmerelNavigation.Current.CreateActionSheet()
                .AddCancel()
                .AddItem(Localization.Current.todo_direct_update, () => { ManualFirmwareUpdate(source); })
                .AddItem(Localization.Current.todo_import_firmware, () => { AddFirmware(source); })
                .Display();
        }

        private async Task ManualFirmwareUpdate(FirmwareSource source)
        {
            // Direct update is refused while talkbackplus is enabled.
            if (SelmerelPref.talkbackplus)
            {
                await SelmerelNavigation.Current.DisplayAlert(Localization.Current.todo_deactivate_talkback);
                return;
            }

            var product = ProductRepository.GetProduct(source.Key.ProdId, source.Key.HwRev);
            var productFirmware = new ProductFirmware(product, source);
            productFirmware.Value = source.Value;

            var page = LegacyUpdateLoadPage.CreateForFirmware(productFirmware);
            await SelmerelNavigation.Current.PushAsync(page);
        }

        private async void AddFirmware(FirmwareSource source)
        {
            if (!await PermissionChecker.CheckStoragePermission())
            {
                return;
            }

            var p = ProductRepository.GetProduct(source.Key.ProdId, source.Key.HwRev);
            var last = p.Firmwares.GetLast();
            var latest = p.Firmwares.GetLatest();
            var number = source.Version.VersionNumber;
            // Rejected when the version equals the product's last or latest firmware. The
            // null-conditionals let a product without either pass.
            if (last?.VersionNumber == number || latest?.VersionNumber == number)
            {
                await SelmerelNavigation.Current.DisplayAlert(Localization.Current.todo_firmware_version_already_exists);
                return;
            }

            // The custom firmware directory may not exist yet, so it is created before the file is
            // written into it.
            SelmerelFileTools.EnsureDirectoryExists(SelmerelFileTools.FirmwaresCustomDirectory);

            var name = FirmwareSourceFactory.Generate(source);
            var file = Path.Combine(SelmerelFileTools.FirmwaresCustomDirectory, name);
            DownloadHelper.ImportFirmware(source, source.Value, file);

            // The repositories are reinitialized after the new file is written.
            ProductRepositoryHelper.Init();

            await SelmerelNavigation.Current.DisplayAlert(Localization.Current.general_success);
        }
    }

}
