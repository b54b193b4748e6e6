/*
 * Turns node_status_for_app_t fields into short user-facing sentences, treating any counter or
 * flag greater than zero as set.
 */
using Xamarin.Forms;

namespace JaldaLin
{
    public static class NodeTools
    {
        /// <summary>
        /// The enabled flag comes from the caller, not the struct. A status that is active but not
        /// receiving still reads "not receiving data".
        /// </summary>
        public static string FormatArtnetStatus(bool enabled, node_status_for_app_t s)
        {
            if (enabled)
            {
                if (s.artnet_receiving > 0 && s.artnet_active > 0) return "receiving data and outputting to CRMX/XLR";
                if (s.artnet_receiving > 0) return "receiving data but not outputting";
                return "not receiving data";
            }
            return "Art-Net is disabled";
        }

        public static string FormatSACNStatus(bool enabled, node_status_for_app_t s)
        {
            if (enabled)
            {
                if (s.sacn_receiving > 0 && s.sacn_active > 0) return "receiving data and outputting to CRMX/XLR";
                if (s.sacn_receiving > 0) return "receiving data but not outputting";
                return "not receiving data";
            }
            return "sACN is disabled";
        }

        /// <summary>
        /// Returns an empty string unless Art-Net or sACN is enabled in the struct. The IP, mask
        /// and gateway are all converted from their uint fields.
        /// </summary>
        public static string FormatAddress(node_status_for_app_t s)
        {
            if (s.artnet_enabled > 0 || s.sacn_enabled > 0)
            {
                var ip = IpAddressConvert.UintToIP(s.ip);
                var mask = IpAddressConvert.UintToIP(s.netmask);
                var gateway = IpAddressConvert.UintToIP(s.gateway);
                return "IP address: " + ip + "/" + mask + ", gateway " + gateway;
            }
            return "";
        }

        public static string FormatIndicators(node_status_for_app_t s)
        {
            var indicators = s.indicators_identify > 0 ? "blinking" : "normal";
            return "Indicators are in " + indicators + " mode.";
        }

        /// <summary>
        /// The power field is printed as it is, followed by dBm.
        /// </summary>
        public static string FormatCrmxPower(node_status_for_app_t s)
        {
            return $"CRMX output power {s.crmx_rf_power} dBm.";
        }
    }
}
