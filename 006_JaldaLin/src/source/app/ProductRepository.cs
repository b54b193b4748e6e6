/*
 * Static registry of every supported product and the firmwares loaded for each one. The product
 * table is built once, when the class is first used. Init can be called again, and each call
 * clears and reloads firmwares on the same Product objects: first from bundled resources, then
 * from the custom, last and current folders. Queries filter the list by product id, hardware
 * revision, type, talkback support and whether any firmware is loaded. Several lookups return the
 * first match, so the order of the table matters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using K6;

namespace JaldaLin
{
    public static class ProductRepository
    {
        /// <summary>
        /// The list itself is never replaced; only the firmwares inside each product change.
        /// </summary>
        private static readonly List<Product> _products;

        static ProductRepository()
        {
            _products = CreateProducts();
        }

        /// <summary>
        /// A failure while clearing or loading resources breaks into an attached debugger and is
        /// rethrown to the caller. A failure while reading the folders is caught inside
        /// InitInternal and does not reach this method.
        /// </summary>
        public static void Init(string customDir, string lastDir, string currentDir, RadioFreqRegion region, IEnumerable<string> resources)
        {
            try
            {
                InitInternal(customDir, lastDir, currentDir, region, resources);
            }
            catch (Exception ex)
            {
                Debugger.Break();
                throw ex;
            }
        }

        private static void InitInternal(string customDir, string lastDir, string currentDir, RadioFreqRegion region, IEnumerable<string> resources)
        {
            var initializer = new ProductFirmwareInitializer(region, resources);

            // Each product is cleared before its resources are loaded, so calling Init again does
            // not keep firmwares from an earlier run.
            foreach (var product in _products)
            {
                initializer.ResetProductFirmwares(product);
                initializer.InitProductResources(product);
            }

            // Folders load in the order custom, last, current. An exception in one folder stops
            // the remaining folders but keeps every firmware already added.
            try
            {
                initializer.InitFiles(customDir, FirmwareType.Custom);
                initializer.InitFiles(lastDir, FirmwareType.Last);
                initializer.InitFiles(currentDir, FirmwareType.Current);
            }
            catch (Exception)
            {
                Debugger.Break();
            }
        }

        /// <summary>
        /// For each product that has a latest firmware but no custom one, adds a custom entry that
        /// copies the latest firmware's version and value. For example, a latest firmware from
        /// resources becomes ResourceCustom, and a latest firmware from a file becomes Custom.
        /// Products without a latest firmware are skipped.
        /// </summary>
        public static void AddDummyCustom()
        {
            foreach (var product in _products)
            {
                var latest = product.Firmwares.GetFirmware(product.Firmwares.GetLatest());
                if (latest != null && product.Firmwares.GetCustom() == null)
                {
                    var type = latest.Type.IsResource() ? FirmwareType.ResourceCustom : FirmwareType.Custom;
                    // Key and Prefix come from the product itself, not from a parsed file name.
                    var source = new FirmwareSource() { Type = type, Version = latest.Version, Prefix = product.FirmwarePattern, Key = product.Key };
                    product.Firmwares.Add(new ProductFirmware(product, source) { Value = latest.Value });
                }
            }
        }

        /// <summary>
        /// Returns the first product, in table order, whose firmware pattern matches the prefix, or
        /// null when none matches.
        /// </summary>
        public static Product FindProductByPrefix(string prefix)
        {
            return _products.FirstOrDefault(p => p.FirmwarePatternMatchPrefix(prefix));
        }

        /// <summary>
        /// Hands the check to the firmware list of the product found by the source's prefix.
        /// </summary>
        public static bool FirmwareExists(FirmwareSource source)
        {
            return FindProductByPrefix(source.Prefix).Firmwares.FirmwareExists(source);
        }

        /// <summary>
        /// Maps each distinct version number across all products' file firmwares to one firmware
        /// type. The entries are sorted by type ascending and then by version descending before
        /// grouping, so the first entry of each group wins. For example, if the same version number
        /// appears under a lower-ordered and a higher-ordered FirmwareType, the lower-ordered type
        /// is kept.
        /// </summary>
        public static IDictionary<FirmwareVersion, FirmwareType> GetAllFilesVersions()
        {
            return _products
                .SelectMany(x => x.Firmwares.FileVersions)
                .OrderBy(x => x.Value.Type)
                .ThenByDescending(x => x.Key)
                .GroupBy(x => x.Key.VersionNumber)
                .Select(x => x.FirstOrDefault())
                .ToDictionary(x => x.Key, x => x.Value.Type);
        }

        /// <summary>
        /// Flattens the file firmwares of every product into one sequence ordered by version
        /// ascending. The query is lazy and runs again on each enumeration.
        /// </summary>
        public static IEnumerable<ProductFirmware> GetAllFileFirmwares()
        {
            return _products
                .SelectMany(product => product.Firmwares.Files())
                .OrderBy(firmware => firmware.Version);
        }

        /// <summary>
        /// Filters on two conditions only: ProductId.IsEsp32 must be false for the product's id and
        /// hardware revision, and at least one firmware must be loaded.
        /// </summary>
        public static IEnumerable<Product> GetProductsForLegacyNonTalkbackUpdate()
        {
            return _products.Where(p => !ProductId.IsEsp32(new ProductKey(p.Id, p.HwRev)) && p.Firmwares.Count > 0);
        }

        public static IEnumerable<Product> GetProductsForRefresh()
        {
            // Products with no loaded firmware are left out of the refresh.
            return _products.Where(p => p.Firmwares.Count > 0);
        }

        public static Product GetPeripheralProductForUpdate(ProductKey prodKey)
        {
            // A product id of 0 matches nothing here: the method breaks into an attached debugger
            // and returns null.
            if (prodKey.ProdId == 0)
            {
                Debugger.Break();
                return null;
            }

            // The id and hardware revision together pick one table entry. For example, id 38 with
            // revision 1 selects the LPC4330 variant and with revision 2 the ESP32 variant.
            // Products without firmware are never returned.
            return _products
                .Where(p => p.Firmwares.Count > 0)
                .Where(p => p.Id == prodKey.ProdId && p.HwRev == prodKey.HwRev)
                .FirstOrDefault();
        }

        public static IEnumerable<Product> GetLightsProductsForTalkbackUpdate()
        {
            // In developer mode the minimum is 0, so talkback lights with no known devices still
            // qualify; otherwise a product needs at least one device.
            var minLightCount = SystemInfo.Current.DeveloperMode ? 0 : 1;

            return _products
                .Where(p => p.Firmwares.Count > 0)
                .Where(p => p.Type == ProductType.Light && p.HasTalkback && p.Devices.CountTotal >= minLightCount);
        }

        public static Product GetProduct(int prodId, int hwRev)
        {
            // Returns the first table entry for the id and revision pair, or null. Unlike the
            // update queries, it ignores whether any firmware is loaded.
            return _products.FirstOrDefault(x => x.Id == prodId && x.HwRev == hwRev);
        }

        public static IEnumerable<Product> GetProducts(int prodId)
        {
            // Several entries share an id but have different hardware revisions; for example, id
            // 12 returns two products.
            return _products.Where(m => m.Id.Equals(prodId));
        }

        public static IEnumerable<Product> GetLights(bool hasTalkback)
        {
            // The lights are sorted by name before Distinct. Among entries that ProductComparer
            // treats as equal, the one that comes first by name, and then by table order, is kept.
            return _products
                .Where(p => p.Type == ProductType.Light)
                .Where(p => p.HasTalkback == hasTalkback)
                .OrderBy(p => p.Name)
                .Distinct(new ProductComparer());
        }

        /// <summary>
        /// Product table. Ids repeat across hardware revisions, so an id together with its revision
        /// identifies an entry, and the first string is the firmware pattern matched against file
        /// prefixes. Only the first entry passes a product type explicitly. Every entry that sets
        /// pixel counts keeps Half at twice Quarter and All at four times Quarter, for example 4, 8
        /// and 16. Reordering the entries changes which product the prefix and id lookups return
        /// first.
        /// </summary>
        private static List<Product> CreateProducts()
        {
            return new List<Product>()
            {
                new Product(ProductType.Box, "ART6_LPC4330_", hasTalkback: false)
                    { Id = 25, Name = ProductName.ART7, HwRev = 1 },
                new Product("AL1_V3_LPC1768_", hasTalkback: false)
                    { Id = 7, Name = ProductName.AL1, HwRev = 99, Instruction = UpdateInstruction.Old },
                new Product("AL3_S_atmega328p_", hasTalkback: false)
                    { Id = 9, Name = ProductName.AL3_S, HwRev = 0, Instruction = UpdateInstruction.Old },
                new Product("AL6_ES_V2_LPC1764_", hasTalkback: false)
                    { Id = 12, Name = ProductName.AL6_S, HwRev = 7, Instruction = UpdateInstruction.Peripheral},
                new Product("AL6_ES_atmega644p_", hasTalkback: false)
                    { Id = 12, Name = ProductName.AL6_S, HwRev = 4, Instruction = UpdateInstruction.Old },
                new Product("AL6_EM_V2_LPC1764_", hasTalkback: false)
                    { Id = 13, Name = ProductName.AL6_M, HwRev = 8, Instruction = UpdateInstruction.Peripheral },
                new Product("AL6_EM_atmega644p_", hasTalkback: false)
                    { Id = 13, Name = ProductName.AL6_M, HwRev = 5, Instruction = UpdateInstruction.LegacyConnection },
                new Product("AL6_EL_V2_LPC1764_", hasTalkback: false)
                    { Id = 14, Name = ProductName.AL6_L, HwRev = 9, Instruction = UpdateInstruction.Peripheral },
                new Product("AL6_EL_atmega644p_", hasTalkback: false)
                    { Id = 14, Name = ProductName.AL6_L, HwRev = 6, Instruction = UpdateInstruction.LegacyConnection },
                new Product("AL3_M_V2_atmega328p_", hasTalkback: false)
                    { Id = 15, Name = ProductName.AL3_M, HwRev = 3, Instruction = UpdateInstruction.Old },
                new Product("AL7_L_atmega328p_", hasTalkback: false)
                    { Id = 16, Name = ProductName.AL7_L, HwRev = 0, Instruction = UpdateInstruction.Old },
                new Product("AL7_WXL_V2_LPC1764_", hasTalkback: false)
                    { Id = 17, Name = ProductName.AL7_XL, HwRev = 10, Instruction = UpdateInstruction.Peripheral },
                new Product("AL7_WXL_atmega644p_", hasTalkback: false)
                    { Id = 17, Name = ProductName.AL7_XL, HwRev = 2, Instruction = UpdateInstruction.Old },
                new Product("AL7_WXXL_V2_LPC1764_", hasTalkback: false)
                    { Id = 18, Name = ProductName.AL7_XXL, HwRev = 10, Instruction = UpdateInstruction.Peripheral },
                new Product("AL7_WXXL_atmega644p_", hasTalkback: false)
                    { Id = 18, Name = ProductName.AL7_XXL, HwRev = 3, Instruction = UpdateInstruction.Peripheral },
                new Product("AC4_LPC1766_", hasTalkback: false)
                    { Id = 22, Name = ProductName.AC4, HwRev = 1, Instruction = UpdateInstruction.Peripheral },
                new Product("ART3_atmega644p_", hasTalkback: false)
                    { Id = 101, Name = ProductName.ART3, HwRev = 0, Instruction = UpdateInstruction.LegacyConnection },
                new Product("AX10_LPC4330_", hasTalkback: true)
                    { Id = 24, Name = ProductName.AX10, HwRev = 24, Instruction = UpdateInstruction.Peripheral },
                new Product("AX7_LPC4330_", hasTalkback: true)
                    { Id = 26, Name = ProductName.AX7, HwRev = 1, Instruction = UpdateInstruction.Peripheral },
                new Product("AX3_LPC4330_", hasTalkback: true)
                    { Id = 27, Name = ProductName.AX3, HwRev = 8, Instruction = UpdateInstruction.Immediate },
                new Product("AX1_LPC4330_", hasTalkback: true)
                    { Id = 35, Name = ProductName.AX1, HwRev = 1, Instruction = UpdateInstruction.Immediate,
                        HasNoPwmControl = true, PixelCountQuarter = 4, PixelCountHalf = 8, PixelCountAll = 16 },
                new Product("AX5_LPC4330_", hasTalkback: true)
                    { Id = 37, Name = ProductName.AX5, HwRev = 1, Instruction = UpdateInstruction.Peripheral,
                        HasXLR = true },
                new Product("TITAN_LPC4330_", hasTalkback: true)
                    { Id = 38, Name = ProductName.TITAN, HwRev = 1, Instruction = UpdateInstruction.Peripheral,
                        HasXLR = true, HasNoPwmControl = true, PixelCountQuarter = 4, PixelCountHalf = 8, PixelCountAll = 16 },
                new Product("(TITANMK2_ESP32_|TITAN_BTB_ESP32_)", hasTalkback: true)
                    { Platform = ProductPlatform.Esp32, Id = 38, Name = ProductName.TITAN_BTB, HwRev = 2,
                        Instruction = UpdateInstruction.Peripheral, HasXLR = true,
                        HasNoPwmControl = true, PixelCountQuarter = 4, PixelCountHalf = 8, PixelCountAll = 16 },
                new Product("HELIOS_LPC4330_", hasTalkback: true)
                    { Id = 39, Name = ProductName.HELIOS, HwRev = 1, Instruction = UpdateInstruction.Peripheral,
                        HasXLR = true, HasNoPwmControl = true, PixelCountQuarter = 2, PixelCountHalf = 4, PixelCountAll = 8 },
                new Product("(HELIOSMK2_ESP32_|HELIOS_BTB_ESP32_)", hasTalkback: true)
                    { Platform = ProductPlatform.Esp32, Id = 39, Name = ProductName.HELIOS_BTB, HwRev = 2,
                        Instruction = UpdateInstruction.Peripheral, HasXLR = true,
                        HasNoPwmControl = true, PixelCountQuarter = 2, PixelCountHalf = 4, PixelCountAll = 8 },
                new Product("HYPERION_LPC4330_", hasTalkback: true)
                    { Id = 45, Name = ProductName.HYPERION, HwRev = 1, Instruction = UpdateInstruction.Peripheral,
                        HasXLR = true, HasNoPwmControl = true, PixelCountQuarter = 8, PixelCountHalf = 16, PixelCountAll = 32 },
                new Product("NYX_ESP32_", hasTalkback: true)
                    { Platform = ProductPlatform.Esp32, Id = 46, Name = ProductName.NYX, HwRev = 3,
                        Instruction = UpdateInstruction.Peripheral },
                new Product("AX2_50_LPC4330_", hasTalkback: true)
                    { Id = 41, Name = ProductName.AX2_50, HwRev = 1, Instruction = UpdateInstruction.Peripheral,
                        HasXLR = true, HasNoPwmControl = true, PixelCountQuarter = 2, PixelCountHalf = 4, PixelCountAll = 8 },
                new Product("AX2_100_LPC4330_", hasTalkback: true)
                    { Id = 40, Name = ProductName.AX2_100, HwRev = 1, Instruction = UpdateInstruction.Peripheral,
                        HasXLR = true, HasNoPwmControl = true, PixelCountQuarter = 4, PixelCountHalf = 8, PixelCountAll = 16 },
                new Product("AX2_200_LPC4330_", hasTalkback: true)
                    { Id = 42, Name = ProductName.AX2_200, HwRev = 1, Instruction = UpdateInstruction.Peripheral,
                        HasXLR = true, HasNoPwmControl = true, PixelCountQuarter = 8, PixelCountHalf = 16, PixelCountAll = 32 },
                new Product("PB15_ESP32_", hasTalkback: true)
                    { Platform = ProductPlatform.Esp32, Id = 47, Name = ProductName.PB15, HwRev = 2,
                        Instruction = UpdateInstruction.Peripheral,
                        HasXLR = true },
                new Product("AX9_ESP32_", hasTalkback: true)
                    { Platform = ProductPlatform.Esp32, Id = 48, Name = ProductName.AX9, HwRev = 2,
                        Instruction = UpdateInstruction.Peripheral,
                        HasXLR = true }
            };
        }
    }
}
