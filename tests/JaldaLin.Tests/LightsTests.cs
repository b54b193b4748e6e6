using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JaldaLin.Tests
{
    [Collection("DataService")]
    public class LightsTests
    {
        public LightsTests()
        {
        }

        internal static LightEntity Light(long uuid, string name, int prodId, int dmx, int firmware = 0x050A02)
        {
            return new LightEntity { Uuid = uuid, Name = name, ProdId = prodId, DmxAddress = dmx, IsPoweredOn = true, FirmwareVersionBuildNumber = firmware };
        }

        [Fact]
        public void LightsListFilteredByProductSortedByDmxShowsAddress()
        {
            DataService.Instance.Initialize(Path.Combine(Path.GetTempPath(), "jaldalin-" + Guid.NewGuid() + ".db"), null);
            DataService.Instance.AddLights(new ILight[] { Light(1, "B", 10, 20), Light(2, "A", 10, 5), Light(3, "C", 11, 1) });
            var filter = DataService.Instance.LightFilter;
            filter.ResetFilter();
            filter.Sort = Selmerel.Core.LightSortMode.DMX_INCREASING;
            filter.Products.Add(10);

            DataService.Instance.SortLightsVmCollection();

            var shown = DataService.Instance.LightsVmCollection.Select(vm => vm.Light).ToList();
            Assert.Equal(new[] { "A", "B" }, shown.Select(l => l.Name));
            Assert.Equal("DMX: 005", new LightToAdditionalInfoConverter().Convert(shown[0], typeof(string), null, CultureInfo.InvariantCulture));
            filter.ResetFilter();
        }
    }

    [Collection("Localization")]
    public class LightNameAndStatusTests
    {
        public LightNameAndStatusTests()
        {
            if (Localization.Current == null)
                Localization.Init("en", "en");
            if (SelmerelContainer.Current == null)
                SelmerelContainer.Setup2(new ServiceCollection().AddSingleton<IPrefService, PrefServiceImplementation>().BuildServiceProvider());
        }

        [Fact]
        public void FixtureNumberAssistantNumbersLightsAndSkipsOldFirmware()
        {
            var lights = new ILight[] { LightsTests.Light(1, "A", 10, 1), LightsTests.Light(2, "B", 10, 1, 0x050A01), LightsTests.Light(3, "C", 10, 1) };

            var items = LightChangeNameItem.CreateFixtureNumberAssistantItems(lights, 101, 10).ToList();

            Assert.Equal(new[] { "101", Localization.Current.todo_firmware_too_old, "121" }, items.Select(i => i.Name));
            Assert.Equal(new[] { true, false, true }, items.Select(i => i.IsEnabled));
        }

        [Fact]
        public void LightRowShowsLightAndRunsListCommandsWithIt()
        {
            var vm = new LightVM(LightsTests.Light(1, "Spot 1", 10, 5));
            LightVM identified = null;
            var row = new LightItemTemplate(new LightToAdditionalInfoConverter(), true) { IdentifySelectedCommand = new Xamarin.Forms.Command<LightVM>(v => identified = v) };
            row.BindingContext = vm;

            Assert.Equal("Spot 1", row.Children.OfType<SelmerelLabel>().First().Text);
            row.Children.OfType<SelmerelImageButton>().Last().SendClicked();
            Assert.Same(vm, identified);
        }

        [Fact]
        public void StatusLineTellsPoweredOffBeforeInputSource()
        {
            var light = LightsTests.Light(1, "A", 10, 1);
            light.IsOnAC = true;
            light.InputSelectRaw = DmxInputSelect.XLR;
            Assert.Equal(Localization.Current.lights_input_xlr_dmx, LightStatusTextFormatter.Get(light).Spans[0].Text);

            light.IsPoweredOn = false;
            Assert.Equal(Localization.Current.lights_powered_off, LightStatusTextFormatter.Get(light).Spans[0].Text);
        }
    }
}
