namespace JaldaLin
{
    /// <summary>Names of bridges: the access point a Wi-Fi bridge opens carries its name.</summary>
    public static class BridgeName
    {
        public static string ToSsid(string name)
        {
            return name;
        }

        public static BridgeNameParsed ParseName(string name)
        {
            return new BridgeNameParsed(name);
        }
    }
}
