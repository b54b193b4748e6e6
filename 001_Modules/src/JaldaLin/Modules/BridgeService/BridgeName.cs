namespace JaldaLin
{
    /// <summary>Names of bridges: the access point a Wi-Fi bridge opens carries its name.</summary>
    public static class BridgeName
    {
        public static string ToSsid(string name)
        {
            return name;
        }

        /// <summary>The title a bridge is shown with: its name, or a placeholder while none is known.</summary>
        public static string GetDisplayTitle(string name)
        {
            return string.IsNullOrEmpty(name) ? "?" : name;
        }

        public static BridgeNameParsed ParseName(string name)
        {
            return new BridgeNameParsed(name);
        }
    }
}
