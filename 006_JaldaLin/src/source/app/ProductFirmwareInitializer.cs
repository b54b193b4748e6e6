/*
 * Builds each product's list of firmwares from two sources: bundled resource names ending in .FR2,
 * and .FR2 files found in folders on disk. The region passed to the constructor fixes which
 * regional version type is accepted. Every candidate goes through AddProductFirmware, which keeps
 * only universal firmwares and those of that regional type. Callers clear a product with
 * ResetProductFirmwares before calling InitProductResources, and then load folders with InitFiles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace JaldaLin
{
    public class ProductFirmwareInitializer
    {
        private readonly VersionType _currentRegionVersionType;
        private readonly IEnumerable<string> _resources;

        public ProductFirmwareInitializer(RadioFreqRegion rfRegion, IEnumerable<string> resources)
        {
            _resources = resources;

            _currentRegionVersionType = FirmwareVersion.GetFirmwareTypeFromRegion(rfRegion);
        }

        public void ResetProductFirmwares(Product product)
        {
            product.Firmwares.Clear();
        }

        public void InitProductResources(Product product)
        {
            // Each resource name is parsed here only to match its prefix against the product's
            // pattern, and is parsed again in the loop below.
            var resourcesPaths = _resources.Where(r => r.EndsWith(".FR2") && product.FirmwarePatternMatchPrefix(FirmwareSourceFactory.Parse(FirmwareType.Older, r).Prefix)).ToList();

            if (resourcesPaths.Any() == false)
                return;

            if (product.HasTalkback)
            {
                var sourceCount = resourcesPaths.Count();
            }

            var unsortedSources = new List<FirmwareSource>();

            foreach (var path in resourcesPaths)
            {
                var source = FirmwareSourceFactory.Parse(FirmwareType.Older, path);
                unsortedSources.Add(source);
            }

            // Beta builds never count, so if every matching resource is beta, nothing is added for
            // this product.
            unsortedSources.RemoveAll(source => source.IsBeta);

            if (!unsortedSources.Any())
            {
                Debugger.Break();
                return;
            }

            // Every parsed source starts as Older, and only the greatest one by FirmwareSource's
            // own ordering is promoted to Latest.
            unsortedSources.Max().Type = FirmwareType.Latest;

            // Add remaining real sources to preserve types!
            foreach (var source in unsortedSources)
            {
                var productDevice = new ProductFirmware(product, source) { Value = source.Value };
                AddProductFirmware(product, productDevice);
            }
        }

        public void InitFiles(string path, FirmwareType type)
        {
            var folder = new DirectoryInfo(path);

            if (folder.Exists == false)
            {
                return;
            }

            var files = folder.GetFiles("*.FR2");

            foreach (var file in files)
            {
                var source = FirmwareSourceFactory.Parse(type, file.Name);

                var product = ProductRepository.FindProductByPrefix(source.Prefix);
                // The folder's type replaces the resource types, and Value holds the file's full
                // path rather than the parsed source's value.
                var productDevice = new ProductFirmware(product, source) { Value = file.FullName };

                AddProductFirmware(product, productDevice);
            }
        }

        private void AddProductFirmware(Product product, ProductFirmware firmware)
        {
            // Example: when the region maps to one regional type, a firmware of that type or of
            // Universal is added, and a firmware of any other regional type is dropped without
            // notice.
            switch (firmware.Version.Type)
            {
                case VersionType.Universal:
                case VersionType x when x == _currentRegionVersionType:
                    break;
                default:
                    return;
            }

            product.Firmwares.Add(firmware);
        }
    }
}
