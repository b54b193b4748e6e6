using System;
using System.Linq;

namespace JaldaLin
{
    /// <summary>A bridge name reduced to its letters and digits, so that the names one bridge shows over Bluetooth
    /// and as a Wi-Fi access point compare equal; no name equals nothing.</summary>
    public class BridgeNameParsed
    {
        public BridgeNameParsed(string name)
        {
            Key = name == null ? null : new string(name.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();
        }

        public string Key { get; }

        public override bool Equals(object obj)
        {
            return obj is BridgeNameParsed other && !string.IsNullOrEmpty(Key) && Key == other.Key;
        }

        public override int GetHashCode() => Key?.GetHashCode() ?? 0;
    }
}
