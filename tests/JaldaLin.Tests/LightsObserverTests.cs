using System;
using System.IO;
using System.Linq;
using Xunit;

namespace JaldaLin.Tests
{
    [Collection("DataService")]
    public class LightsObserverTests
    {
        [Fact]
        public void LightsObserverAsksOnlyLightsMissingInfoAndNotRebooting()
        {
            DataService.Instance.Initialize(Path.Combine(Path.GetTempPath(), "jaldalin-" + Guid.NewGuid() + ".db"), null);
            var known = LightsTests.Light(1, "A", 37, 1);
            known.InfoReceived = known.NameReceived = known.SetsReceived = true;
            var rebooting = LightsTests.Light(3, "C", 37, 1);
            rebooting.Rebooting = true;
            DataService.Instance.AddLights(new ILight[] { known, LightsTests.Light(2, "B", 37, 1), rebooting });

            var items = new LightsObserverSource().FindItems().ToList();

            Assert.Equal(new long[] { 2 }, items.Select(i => i.Uuid));
            Assert.True(items[0].Ack1 && items[0].Ack2 && items[0].Ack13);
        }
    }

    [Collection("Localization")]
    public class LightsDmxTests
    {
        public LightsDmxTests()
        {
            if (Localization.Current == null)
                Localization.Init("en", "en");
        }

        [Fact]
        public void DmxFootprintOfAFresnelWithFanByDmxEndsWithTheFanChannel()
        {
            var plain = DmxFootprintBuilder.Build(10, 1, DmxTable.RGBSRGBS_0_0, 1);
            var withFan = DmxFootprintBuilder.Build(10, 1, DmxTable.RGBSRGBS_0_0, 1, hasFan: true);

            Assert.Equal(plain.Count + 1, withFan.Count);
            Assert.Equal($"{10 + plain.Count + ":",-5} FAN", withFan.Last());
        }
    }
}
