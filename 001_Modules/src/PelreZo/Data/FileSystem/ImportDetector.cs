using System;
using System.IO;

namespace JaldaLin
{
    /// <summary>
    /// Tries the file as a settings backup first, then as a legacy update. Each attempt reopens the
    /// file and swallows every exception.
    /// </summary>
    public static class ImportDetector
    {
        public class Result
        {
            public Boolean IsSettings;
            public Boolean IsRuntime;
            public FirmwareSource Source;

            public static Boolean IsValid(Result r)
            {
                // IsRuntime on its own never makes a result valid.
                return r != null && (r.IsSettings || r.Source != null);
            }
        }

        public static Result Detect(String path)
        {
            var result = new Result();

            // try settings
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    var context = BackupManager.ReadXml(stream, (int)BackupMode.LightDMX, (int)BackupMode.MaskDMX, null);
                    result.IsSettings = context != null;
                    result.IsRuntime = result.IsSettings && context.IsRuntimeBackup;
                }
            }
            catch
            {
            }

            // Settings take precedence, so a file read as settings is never checked as firmware.
            if (result.IsSettings)
            {
                return result;
            }

            // try legacy update
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    var ctx = LegacyLoader.LoadUpdate(stream);
                    var p = ProductRepository.GetProduct(ctx.ProdId, ctx.HwRev);
                    // Only firmware for a product the repository knows is accepted.
                    if (p != null)
                    {
                        var s = new FirmwareSource()
                        {
                            Type = FirmwareType.ImportFile,
                            Value = path,
                            Prefix = p.FirmwarePattern,
                            Version = ctx.Version,
                            Key = new ProductKey(p.Key.ProdId, p.Key.HwRev)
                        };
                        result.Source = s;
                    }
                }
            }
            catch
            {
            }

            if (result.Source == null)
            {
                result.IsSettings = false;
            }

            return result;
        }
    }

}
