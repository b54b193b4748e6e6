using System.Text.RegularExpressions;

namespace JaldaLin
{
    /// <summary>
    /// A product (light or box) of the catalogue: id, hardware revision, firmware file prefix pattern and its firmwares.
    /// </summary>
    public class Product
    {
        public int Id { get; set; }
        public int HwRev { get; set; }
        public string Name { get; set; }
        public ProductType Type { get; }
        public ProductPlatform Platform { get; set; }
        public UpdateInstruction Instruction { get; set; }
        public string FirmwarePattern { get; }
        public bool HasTalkback { get; }
        public bool HasXLR { get; set; }
        public bool HasNoPwmControl { get; set; }
        public int PixelCountQuarter { get; set; }
        public int PixelCountHalf { get; set; }
        public int PixelCountAll { get; set; }
        public bool Hidden { get; set; }
        public int FilterOrder { get; set; }
        public ProductFirmwareCollection Firmwares { get; } = new ProductFirmwareCollection();
        public ProductDevices Devices { get; }

        public Product(string firmwarePattern, bool hasTalkback) : this(ProductType.Light, firmwarePattern, hasTalkback)
        {
        }

        public Product(ProductType type, string firmwarePattern, bool hasTalkback)
        {
            Type = type;
            FirmwarePattern = firmwarePattern;
            HasTalkback = hasTalkback;
            Devices = new ProductDevices(this);
        }

        public void OnLightSelectedForBroadcast(FirmwareVersion version, FirmwareUpdateTypes type)
        {
            Devices.LightsBroadcast.OnSelectedForBroadcast(Firmwares.GetFirmware(version), type);
        }

        public ProductKey Key
        {
            get { return new ProductKey(Id, HwRev); }
        }

        public bool FirmwarePatternMatchPrefix(string prefix)
        {
            return prefix != null && (prefix == FirmwarePattern || Regex.IsMatch(prefix, "^" + FirmwarePattern + "$"));
        }

        public string DebugDescription()
        {
            return $"Product:{Name}, {Key}, Pattern:{FirmwarePattern}, Firmwares:{Firmwares.DebugDescription()}";
        }
    }
}
