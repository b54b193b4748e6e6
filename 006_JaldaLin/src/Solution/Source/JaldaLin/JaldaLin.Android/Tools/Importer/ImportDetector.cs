/*
 * Works out what an imported file holds by trying two readers in turn. It first reads the file as
 * a backup and keeps its runtime flag, then probes it as a legacy firmware image for a known
 * product. Any exception from either reader is swallowed and only means that kind did not match.
 */
using System.IO;

namespace JaldaLin
{
    public static class ImportDetector
    {
        public class Result
        {
            public bool IsSettings;
            public bool IsRuntime;
            public FirmwareSource Source;

            /// <summary>
            /// A null result, or one with neither a backup nor a firmware source, is invalid;
            /// IsRuntime alone never makes a result valid.
            /// </summary>
            public static bool IsValid(Result r) => r != null && (r.IsSettings || r.Source != null);
        }

        public static Result Detect(string path)
        {
            var r = new Result();

            try
            {
                using (FileStream inputStream = File.OpenRead(path))
                {
                    BackupInfo info = BackupManager.ReadXml(inputStream);

                    r.IsSettings = info != null;
                    r.IsRuntime = r.IsSettings && info.IsRuntimeBackup;
                }
            }
            catch { }

            // A recognized backup returns before the firmware probe opens the file again.
            if (r.IsSettings) return r;

            try
            {
                using (FileStream fit = File.OpenRead(path))
                {
                    LightsFirmwareUpdateItemLegacy item = App.Current.Service.LightsUpdaterLegacy.ProbeUpdate(fit);

                    if (item != null)
                    {
                        Product product = ProductRepository.GetProduct(item.ProdId, item.HwRev);
                        
                        if (product != null)
                        {
                            // Value is the path being checked, and the product and hardware ids
                            // come from the repository product found for the probed image.
                            FirmwareSource source = new FirmwareSource
                            {
                                Type = FirmwareType.Custom,
                                Value = path,
                                Prefix = product.FirmwarePattern,
                                Version = item.Version,
                                ProdId = product.Id,
                                HwRev = product.HwRev
                            };

                            r.Source = source;
                        }
                    }
                }
            }
            catch { }

            return r;
        }
    }
}
