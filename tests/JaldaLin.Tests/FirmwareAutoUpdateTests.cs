using System;
using System.IO;
using JaldaLin;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JaldaLin.Tests
{
    [Collection("DataService")]
    public class FirmwareAutoUpdateTests : IDisposable
    {
        private const string Ax1 = "AX1_LPC4330_5.9.0.U_SELMEREL_2019-10-25_15-14.FR2";

        public FirmwareAutoUpdateTests()
        {
            SelmerelContainer.Setup2(new ServiceCollection().AddSingleton<IPrefService, PrefServiceImplementation>()
                .AddSingleton<ISystemInfo, SystemInfoImplementation>().BuildServiceProvider());
            DataService.Instance.Initialize(Path.Combine(Path.GetTempPath(), "jaldalin-" + Guid.NewGuid() + ".db"), null);
            Directory.CreateDirectory(SelmerelFileTools.FirmwaresCurrentDirectory);
            File.WriteAllBytes(Path.Combine(SelmerelFileTools.FirmwaresCurrentDirectory, Ax1), new byte[] { 5, 9, 0, ProductId.AX1_35, 1, 0xAA });
            ProductRepositoryHelper.Init();
        }

        public void Dispose()
        {
            File.Delete(Path.Combine(SelmerelFileTools.FirmwaresCurrentDirectory, Ax1));
            ProductRepositoryHelper.Init();
        }

        // TalkBack auto update: the product whose lights are behind its latest firmware is picked; lights
        // holding a received update wait for their reboot first.
        [Fact]
        public void AutoUpdatePicksProductWithLightsBehindLatest_NotWhileLightsWaitForReboot()
        {
            DataService.Instance.AddLights(new ILight[]
            {
                new LightEntity { Uuid = 1, Name = "A", ProdId = ProductId.AX1_35, HwRev = 1, FirmwareVersionBuildNumber = 0x050900 },
                new LightEntity { Uuid = 2, Name = "B", ProdId = ProductId.AX1_35, HwRev = 1, FirmwareVersionBuildNumber = 0x050800 },
            });

            var product = ProductManager.GetNextLightToStartAutoUpdate();

            Assert.Equal(new ProductKey(ProductId.AX1_35, 1), product.Key);
            Assert.Equal((1, 1, "5.8.0"), (product.Devices.CountLatest, product.Devices.CountNotLatest, product.Devices.NotLatestVersions));

            ProductManager.OnLightsReadyForReboot(product.Key);
            Assert.Null(ProductManager.GetNextLightToStartAutoUpdate());
            Assert.Equal(2, product.Devices.CountToReset);
        }
    }
}
