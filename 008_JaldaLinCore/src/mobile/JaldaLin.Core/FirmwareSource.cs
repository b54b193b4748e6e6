using System;

namespace JaldaLin
{
    /// <summary>
    /// A firmware found somewhere (index.txt entry, firmware folder file, embedded resource, imported file):
    /// the product prefix and version taken from its name, and where it is (Value).
    /// </summary>
    public class FirmwareSource : IComparable<FirmwareSource>, IComparable
    {
        public FirmwareType Type { get; set; }
        public string Value { get; set; }
        public string Prefix { get; set; }
        public FirmwareVersion Version { get; set; }
        public ProductKey Key { get; set; }
        public bool IsBeta { get; set; }
        public bool IsDowngrade { get; set; }

        public int CompareTo(FirmwareSource other)
        {
            return other == null ? 1 : Version.CompareTo(other.Version);
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as FirmwareSource);
        }

        public string DebugDescription()
        {
            return $"Type:{Type}, Prefix:{Prefix}, Version:{Version}, Key:{Key}, Beta:{IsBeta}, Downgrade:{IsDowngrade}, Value:{Value}";
        }
    }
}
