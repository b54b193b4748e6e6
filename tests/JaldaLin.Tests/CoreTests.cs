using System.IO;
using JaldaLin;
using Xunit;

namespace JaldaLin.Tests
{
    // Localization is one static current language: tests that read it run one at a time.
    [Collection("Localization")]
    public class CoreTests
    {
        // Localization

        [Fact]
        public void Localization_TakesSavedLanguageElseDetected()
        {
            Localization.Init("de", "fr");
            Assert.Equal("de", Localization.Current.ID);
            Localization.Init(null, "fr");
            Assert.Equal("fr", Localization.Current.ID);
            Localization.Init("", "zh");
            Assert.Equal("en", Localization.Current.ID);
        }

        [Fact]
        public void Localization_MissingStringFallsBack()
        {
            Localization.Init("de", "en");
            Assert.Equal("Abbrechen", Localization.Localize("general_cancel"));
            Assert.Equal(new EnglishLanguage().connection_bluetooth_disabled, Localization.Localize("connection_bluetooth_disabled"));
            Assert.Equal("no_such_string", Localization.Localize("no_such_string"));
        }

        // DMX

        [Fact]
        public void DmxFootprintBuilder_GivesFootprintOfMode()
        {
            Localization.Init("en", "en");
            var footprint = DmxFootprintBuilder.Build(1, 2, DmxTable.DRGB_7_4, 1);
            Assert.Equal(new[] { "1:    DIMMER 1", "2:    RED 1", "3:    GREEN 1", "4:    BLUE 1",
                "5:    DIMMER 2", "6:    RED 2", "7:    GREEN 2", "8:    BLUE 2", "9:    STROBE" }, footprint);
        }

        // Colour

        [Fact]
        public void TrueColor_RgbRoundTrip()
        {
            var color = new TrueColor(unchecked((int)0xFF336699));
            Assert.Equal(0x336699, color.GetRGBInt() & 0xFFFFFF);
            Assert.Equal(0x336699, new TrueColor(color.GetRGB()).GetRGBInt() & 0xFFFFFF);
        }

        // Files

        [Fact]
        public void ZipHelper_PacksAndUnpacks()
        {
            var dir = Directory.CreateTempSubdirectory("core").FullName;
            var data = new byte[4096];
            for (var i = 0; i < data.Length; i++) data[i] = (byte)(i % 7);
            File.WriteAllBytes(Path.Combine(dir, "a"), data);
            ZipHelper.CompressFile(Path.Combine(dir, "a"), Path.Combine(dir, "a.gz"));
            ZipHelper.ExtractFile(Path.Combine(dir, "a.gz"), Path.Combine(dir, "b"));
            Assert.True(new FileInfo(Path.Combine(dir, "a.gz")).Length < data.Length);
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(dir, "b")));
            Directory.Delete(dir, true);
        }

        // Speed and parameters

        [Fact]
        public void SpeedConvert_BothEndsOfRange()
        {
            Assert.Equal(0, SpeedConvert.To16bit(0));
            Assert.Equal(1, SpeedConvert.To8bit(0));
            Assert.Equal(56100, SpeedConvert.To16bit(1));
            Assert.Equal(1, SpeedConvert.To8bit(56100));
            Assert.Equal(9, SpeedConvert.To16bit(255));
            Assert.Equal(100, SpeedConvert.To16bit(SpeedConvert.To8bit(100)));
        }

        [Fact]
        public void BoxCommandParam_KnownAndUnknownProgramParameter()
        {
            Assert.True(ProgramParam.IsValid(BoxCommandParam.SPEED_16BIT));
            Assert.True(ProgramParam.IsValid(BoxCommandParam.BLUE_COLOR_4));
            Assert.False(ProgramParam.IsValid(BoxCommandParam.REBOOT));
        }
    }
}
