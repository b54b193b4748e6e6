using System.Runtime.InteropServices;

namespace JaldaLin
{
    /// <summary>Reads the bridge's Wi-Fi status (s2909, hex of wifi_status_for_app_t), as NodeInterop reads s2922.</summary>
    public static class WifiInterop
    {
        public static wifi_status_for_app_t ParseWifiStatus(string hex)
        {
            var size = Marshal.SizeOf<wifi_status_for_app_t>();
            var bytes = HexConvert.GetBytes(hex, 0, size);
            return SequentialStructParser.GetStruct<wifi_status_for_app_t>(bytes);
        }
    }
}
