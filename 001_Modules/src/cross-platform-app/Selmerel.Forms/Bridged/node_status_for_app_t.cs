using System.Runtime.InteropServices;

namespace JaldaLin
{
    /// <summary>The bridge's Art-Net/sACN node status (s2922, hex of this packed little-endian struct).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct node_status_for_app_t
    {
        public byte artnet_enabled;
        public byte artnet_receiving;
        public byte artnet_active;
        public byte sacn_enabled;
        public byte sacn_receiving;
        public byte sacn_active;
        public byte indicators_identify;
        public sbyte crmx_rf_power;
        public uint ip;
        public uint netmask;
        public uint gateway;
    }
}
