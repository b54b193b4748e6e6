using System.Runtime.InteropServices;

namespace JaldaLin
{
    /// <summary>The bridge's Wi-Fi status (s2909, hex of this packed struct): the configured WifiMode flags, last station error.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct wifi_status_for_app_t
    {
        public byte configured_mode;
        public wifi_sta_error_e sta_last_connection_error;

        public WifiMode GetConfiguredMode()
        {
            return (WifiMode)configured_mode;
        }

        public override string ToString()
        {
            return $"mode:{GetConfiguredMode()}, sta error:{sta_last_connection_error}";
        }
    }
}
