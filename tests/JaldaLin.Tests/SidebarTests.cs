using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using JaldaLin;
using JaldaLin.Backup;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JaldaLin.Tests
{
    [Collection("DataService")]
    public class SidebarTests
    {
        public SidebarTests()
        {
            if (SelmerelContainer.Current == null)
                SelmerelContainer.Setup2(new ServiceCollection().AddSingleton<IPrefService, PrefServiceImplementation>().BuildServiceProvider());
        }

        [Fact]
        public void BackupWrittenKeepsTargetsProgramsAndSettings()
        {
            DataService.Instance.Initialize(Path.Combine(Path.GetTempPath(), "jaldalin-" + Guid.NewGuid() + ".db"), null);
            var target = TargetFactory.Create();
            target.Name = "Stage left";
            DataService.Instance.AddSetTarget(target);
            var program = ProgramFactory.CreateProgram();
            program.SetDefaultValues();
            program.Name = "Red";
            DataService.Instance.SavePrograms(new[] { program });
            SelmerelPref.alarm_siren_state = silent_state_t.ALARM_SIREN_DELAYED;
            DataService.Instance.RefreshTargetObserver();

            var x = new XmlSerializer(typeof(jaldalin_backup));
            var stream = new MemoryStream();
            x.Serialize(stream, BackupWriter.Create("Show", false, false));
            stream.Position = 0;
            var read = (jaldalin_backup)x.Deserialize(stream);

            Assert.Equal("Show", read.name);
            Assert.Contains(read.target_block.target, t => t.Name == "Stage left");
            Assert.Contains(read.program_block.program, p => p.Name == "Red");
            Assert.Equal((int)silent_state_t.ALARM_SIREN_DELAYED, read.system_settings.alarm_siren);
        }

        [Fact]
        public void ShorterRuntimeSendsAHigherPowerScheme()
        {
            Assert.Equal(new[] { 0, 1, 2 }, new[] { 12f, 8f, 5f }.Select(r => PowerSchemeConvert.FromRuntime(r)));
        }
    }
}
