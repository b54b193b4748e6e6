namespace JaldaLin
{
    /// <summary>
    /// One firmware of a product, from a source; Value is the resource name or file path of its FR2 data.
    /// </summary>
    public class ProductFirmware
    {
        public Product Product { get; }
        public FirmwareType Type { get; }
        public FirmwareVersion Version { get; }
        public bool IsDowngrade { get; }
        public string Value { get; set; }

        public ProductFirmware(Product product, FirmwareSource source)
        {
            Product = product;
            Type = source.Type;
            Version = source.Version;
            IsDowngrade = source.IsDowngrade;
        }

        public string DebugDescription()
        {
            return $"Product:{Product?.Name}, Type:{Type}, Version:{Version}, Downgrade:{IsDowngrade}, Value:{Value}";
        }

        public override string ToString()
        {
            return DebugDescription();
        }
    }
}
