namespace JaldaLin
{
    /// <summary>IPv4 addresses as the bridge reports them: four bytes in network order, read as a little-endian uint.</summary>
    public static class IpAddressConvert
    {
        public static string UintToIP(uint ip)
        {
            return $"{ip & 0xFF}.{(ip >> 8) & 0xFF}.{(ip >> 16) & 0xFF}.{ip >> 24}";
        }
    }
}
