using System;
using System.IO;

namespace JaldaLin
{
    /// <summary>
    /// Reads a firmware file for the legacy update. The file starts as the broadcast header does:
    /// V1, V2, V3, product id, hardware revision (one byte each); the whole file is the data sent to the light.
    /// </summary>
    public static class LegacyLoader
    {
        private const String TAG = "FirmwareUpdate/LegacyLoader";

        public static LegacyContext LoadUpdate(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                var data = memory.ToArray();
                if (data.Length < 5)
                {
                    throw new Exception("Invalid firmware file");
                }
                var context = new LegacyContext
                {
                    Version = new FirmwareVersion(data[0], data[1], data[2]),
                    ProdId = data[3],
                    HwRev = data[4],
                    Data = data
                };
                Logger.Info(TAG, $"prodId:{context.ProdId}, hwRev:{context.HwRev}, version:{context.Version}, size:{data.Length}");
                return context;
            }
        }
    }
}
