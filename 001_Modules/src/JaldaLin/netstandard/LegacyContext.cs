using System;

namespace JaldaLin
{
    /// <summary>
    /// A firmware file loaded for the legacy (non-TalkBack) update: its product, hardware revision, version and data.
    /// </summary>
    public class LegacyContext
    {
        public int ProdId { get; set; }
        public int HwRev { get; set; }
        public FirmwareVersion Version { get; set; }
        public byte[] Data { get; set; }
    }
}
