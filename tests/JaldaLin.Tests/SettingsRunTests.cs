using System;
using System.IO;
using System.Linq;
using System.Threading;
using JaldaLin;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xunit;

namespace JaldaLin.Tests
{
    [Collection("DataService")]
    public class SettingsRunTests
    {
        public SettingsRunTests()
        {
            if (SelmerelContainer.Current == null)
                SelmerelContainer.Setup2(new ServiceCollection().AddSingleton<IPrefService, PrefServiceImplementation>().BuildServiceProvider());
            DataService.Instance.Initialize(Path.Combine(Path.GetTempPath(), "jaldalin-" + Guid.NewGuid() + ".db"), null);
            ProductRepositoryHelper.Init();
            DataService.Instance.RefreshTargetObserver();
            if (Localization.Current == null)
                Localization.Init("en", "en");
        }

        // an opened firmware file, "Import Firmware": it lands in the custom firmware folder (Importer.AddFirmware)
        [Fact]
        public void ImportedFirmwareFileLandsInCustomFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".FR2");
            File.WriteAllBytes(path, new byte[] { 5, 16, 0, 38, 2 }.Concat(Enumerable.Range(0, 59).Select(i => (byte)i)).ToArray());
            var source = ImportDetector.Detect(path).Source;

            var target = Path.Combine(SelmerelFileTools.FirmwaresCustomDirectory, FirmwareSourceFactory.Generate(source));
            SelmerelFileTools.EnsureDirectoryExists(SelmerelFileTools.FirmwaresCustomDirectory);
            DownloadHelper.ImportFirmware(source, path, target);

            Assert.Equal(FirmwareType.ImportFile, source.Type);
            Assert.True(File.Exists(target));
        }

        // the backups page lists files by path: a row shows the backup's own name read from the file
        [Fact]
        public void ListedBackupRowShowsItsName()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jaldalin");
            BackupManager.CreateBackup(path, "Evening show", false);

            var row = new BackupItemView { BindingContext = new BackupViewModel { Path = path } };
            var name = (Label)((StackLayout)row.Children[0]).Children[0];
            SpinWait.SpinUntil(() => name.Text == "Evening show", 5000);

            Assert.Equal("Evening show", name.Text);
        }

        // an opened settings file: the check that it is one applies nothing, so Cancel on its restore popup keeps the app's settings
        [Fact]
        public void OpenedSettingsFile_IsRecognisedWithoutApplyingIt()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jaldalin");
            SelmerelPref.runtime = 10;
            BackupManager.CreateBackup(path, "Show", false);
            SelmerelPref.runtime = 2;

            Assert.True(ImportDetector.Detect(path).IsSettings);
            Assert.Equal(2, SelmerelPref.runtime);
        }

        // restore with only "Colors" chosen: the backup's favourite colours come back
        [Fact]
        public void RestoringOnlyColorsBringsBackFavourites()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".jaldalin");
            DataService.Instance.CreateFavoriteColor("Sunset", new TrueColor(unchecked((int)0xFFFF8800)));
            BackupManager.CreateBackup(path, "Show", false);
            DataService.Instance.DeleteAllFavoriteColors();

            using (var stream = File.OpenRead(path))
                BackupManager.ReadXml(stream, (int)BackupLoadMode.Colors, 0);

            Assert.Contains(DataService.Instance.GetFavoriteColors(), c => c.Name == "Sunset");
        }

        // the sidebar's manuals and the about page's release notes (Next build) open shipped resources
        [Fact]
        public void ManualsAndNextReleaseNotesAreShipped()
        {
            Assert.NotNull(ResourceHelper.GetResourceAsFile("TITAN.pdf", Path.GetTempPath(), true));
            using var stream = ResourceHelper.GetResourceStream("release_notes_next.xml");
            Assert.NotEmpty(XmlTools.Deserialize<XmlReleaseNotes.ReleaseNotes>(stream).Releases);
        }
    }
}
