using System;
using System.IO;
using System.Linq;
using JaldaLin;
using Xunit;

namespace JaldaLin.Tests
{
    public class ProductTests
    {
        [Fact]
        public void BridgeVersionParsesAndCompares()
        {
            var bridge = new FirmwareVersion("V5.15.42.U");
            Assert.True(bridge.Valid);
            Assert.Equal("5.15.42", bridge.VersionStringUser);
            Assert.True(bridge.CompareTo(new FirmwareVersion("5.9.1.U")) > 0);
            Assert.Equal(bridge, FirmwareVersion.CreateFromVersionNumber(bridge.VersionNumber));
            Assert.False(new FirmwareVersion("V5.x.42.U").Valid);
            Assert.False(new FirmwareVersion("").Valid);
        }

        [Fact]
        public void ProductFoundByIdAndByFirmwareFileName()
        {
            Assert.Equal(ProductName.AX3, ProductRepository.GetProduct(ProductId.AX3_27, 8).Name);
            var source = FirmwareSourceFactory.Parse(FirmwareType.Current, "TITAN_BTB_ESP32_5.15.1.U_SELMEREL_2024-01-01_10-00.FR2");
            Assert.Equal(new ProductKey(ProductId.TITAN1_38, 2), ProductRepository.FindProductByPrefix(source.Prefix).Key);
        }

        [Fact]
        public void FirmwareFoldersGiveLatestAndLast()
        {
            var root = Path.Combine(Path.GetTempPath(), "fw-" + Guid.NewGuid());
            var current = Path.Combine(root, FirmwareType.Current.ToDirectory());
            var last = Path.Combine(root, FirmwareType.Last.ToDirectory());
            Directory.CreateDirectory(current);
            Directory.CreateDirectory(last);
            File.WriteAllText(Path.Combine(current, "AX1_LPC4330_5.9.0.U_SELMEREL_2019-10-25_15-14.FR2"), "");
            File.WriteAllText(Path.Combine(last, "AX1_LPC4330_5.8.9.U_SELMEREL_2019-10-25_15-13.FR2"), "");

            ProductRepository.Init(Path.Combine(root, "custom"), last, current, RadioFreqRegion.EU_0, new string[0]);

            var firmwares = ProductRepository.GetProduct(ProductId.AX1_35, 1).Firmwares;
            Assert.Equal("5.9.0", firmwares.GetLatest().VersionStringUser);
            Assert.Equal("5.8.9", firmwares.GetLast().VersionStringUser);
            Assert.Contains(ProductRepository.GetAllFileFirmwares(), f => f.Product.Name == ProductName.AX1 && f.Type.IsFile());
        }
    }
}
