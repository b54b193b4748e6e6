using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    // The legacy light update, as its pages run it, on a simulated SelmerelBox whose light is an AX1 (not ESP32): the
    // magic packet holds the light in its loader, the chunks reach it, and after its restart it reports the new version.
    [Collection("SimWorld")]
    public class FirmwareRunTests
    {
        private static async Task UpdateAndSeeReported(ProductFirmware firmware, int buildNumber)
        {
            var sim = await CrmxBridgeTests.Connect("box:AsteraBox 0815:1:V5.15.42.U:35/1");
            using (var stream = firmware.GetValueStream())
                LegacyUpdater.Current.LoadUpdate(LegacyLoader.LoadUpdate(stream));
            LegacyUpdater.Current.StartMagicPacket();
            await CrmxBridgeTests.WaitFor(() => sim.Lights[0].Loader != null);
            LegacyProgress progress = null;
            Action<LegacyProgress> changed = p => progress = p;
            LegacyUpdater.Current.ProgressChanged += changed;
            LegacyUpdater.Current.StartUpload();
            await CrmxBridgeTests.WaitFor(() => sim.Lights[0].Loader == null);
            LegacyUpdater.Current.ProgressChanged -= changed;
            Assert.True(progress.Success); // the page shows "The update is now finished"

            CoreService.Current.DiscoverLights();
            await CrmxBridgeTests.WaitFor(() => DataService.Instance.GetLights().Any(l => l.FirmwareVersionBuildNumber == buildNumber));
        }

        private static string WriteFirmware(string folder, string name, byte v3)
        {
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            File.WriteAllBytes(path, new byte[] { 5, 16, v3, ProductId.AX1_35, 1 }.Concat(Enumerable.Range(0, 1000).Select(i => (byte)i)).ToArray());
            return path;
        }

        // Sidebar › Update Lights without talkback+: the product's latest firmware from the library
        [Fact]
        public async Task LegacyUpdate_TheLightReportsTheLatestVersion()
        {
            var path = WriteFirmware(SelmerelFileTools.FirmwaresCurrentDirectory, "AX1_LPC4330_5.16.1.U_SELMEREL_2026-01-01_10-00.FR2", 1);
            try
            {
                ProductRepositoryHelper.Init();
                var product = ProductRepository.GetProduct(ProductId.AX1_35, 1);
                await UpdateAndSeeReported(product.Firmwares.GetFirmware(product.Firmwares.GetLatest()), 0x051001);
            }
            finally
            {
                File.Delete(path);
                ProductRepositoryHelper.Init();
            }
        }

        // The update page's Latest for a product whose light is newer (TalkBack+): Cancel on the warning schedules
        // nothing, Downgrade schedules the overwrite
        [Fact]
        public async Task LatestBelowTheLights_CancelSchedulesNothingAndDowngradeOverwrites()
        {
            await CrmxBridgeTests.Start("esp32:TITAN_4711:1");
            new Application { MainPage = new NavigationPage(new ContentPage()) };
            var path = WriteFirmware(SelmerelFileTools.FirmwaresCurrentDirectory, "AX1_LPC4330_5.16.1.U_SELMEREL_2026-01-01_10-00.FR2", 1);
            var scheduler = FirmwareBroadcastScheduler.Current;
            scheduler.Deactivate(); // no bridge: a scheduled task waits in the queue
            try
            {
                ProductRepositoryHelper.Init();
                DataService.Instance.AddLights(new ILight[] { new LightEntity { Uuid = 1, Name = "A", ProdId = ProductId.AX1_35, HwRev = 1, FirmwareVersionBuildNumber = 0x051100 } });
                DataService.Instance.RefreshProductInfos();
                var info = DataService.Instance.ProductsInfos.Single(p => p.Key.Equals(new ProductKey(ProductId.AX1_35, 1)));
                foreach (var answer in new[] { "Cancel", "Downgrade" })
                {
                    Dialogs.Handler = r => Task.FromResult(answer);
                    ProductActions.DoStartAction(info, 1);
                }

                Assert.True(scheduler.Queue.Single().Overwrite);
            }
            finally
            {
                Dialogs.Handler = null;
                scheduler.DeleteAll();
                File.Delete(path);
                ProductRepositoryHelper.Init();
            }
        }

        // An opened firmware file, "Direct Update" (Importer.ManualFirmwareUpdate): the light gets that file
        [Fact]
        public async Task ImportedFileDirectUpdate_TheLightReportsTheFilesVersion()
        {
            var source = ImportDetector.Detect(WriteFirmware(Path.GetTempPath(), Guid.NewGuid() + ".FR2", 2)).Source;
            var firmware = new ProductFirmware(ProductRepository.GetProduct(source.Key.ProdId, source.Key.HwRev), source) { Value = source.Value };

            await UpdateAndSeeReported(firmware, 0x051002);
        }

        // An opened firmware file of the product's latest version, "Import Firmware" (Importer.AddFirmware): it already
        // exists, so it is not imported again and no success follows
        [Fact]
        public async Task ImportedFileOfTheLatestVersion_IsNotImportedAgain()
        {
            await CrmxBridgeTests.Start("esp32:TITAN_4711:1");
            new Application { MainPage = new NavigationPage(new ContentPage()) };
            var current = WriteFirmware(SelmerelFileTools.FirmwaresCurrentDirectory, "AX1_LPC4330_5.16.1.U_SELMEREL_2026-01-01_10-00.FR2", 1);
            var imported = Path.Combine(SelmerelFileTools.FirmwaresCustomDirectory, FirmwareSourceFactory.Generate(ImportDetector.Detect(current).Source));
            var messages = new System.Collections.Concurrent.ConcurrentQueue<string>();
            Dialogs.Handler = r =>
            {
                messages.Enqueue(r.Message);
                return Task.FromResult(r.Kind == DialogKind.ActionSheet ? Localization.Current.todo_import_firmware : r.Accept);
            };
            try
            {
                ProductRepositoryHelper.Init();
                File.Copy(current, SelmerelFileTools.GetImportFilePath(), true); // the opened file
                new Importer().CheckForImport();
                await CrmxBridgeTests.WaitFor(() => messages.Contains(Localization.Current.todo_firmware_version_already_exists));
                for (var i = 0; i < 20 && !messages.Contains(Localization.Current.general_success); i++)
                    await Task.Delay(100);

                Assert.DoesNotContain(Localization.Current.general_success, messages);
                Assert.False(File.Exists(imported));
            }
            finally
            {
                Dialogs.Handler = null;
                File.Delete(current);
                if (File.Exists(imported))
                    File.Delete(imported);
                ProductRepositoryHelper.Init();
            }
        }
    }
}
