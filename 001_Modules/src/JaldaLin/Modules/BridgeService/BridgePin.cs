using System.Linq;

namespace JaldaLin
{
    /// <summary>PINs of bridges.</summary>
    public static class BridgePin
    {
        /// <summary>The Bluetooth pairing PIN of a box: the number its name ends with (the box's serial, e.g.
        /// "AsteraBox 0815" => "0815"), "0000" when the name has none.</summary>
        public static string GenerateBluetooth(string name)
        {
            var digits = new string((name ?? "").Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
            return digits.Length == 0 ? "0000" : digits.PadLeft(4, '0').Substring(digits.Length > 4 ? digits.Length - 4 : 0, 4);
        }
    }
}
