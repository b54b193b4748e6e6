using System.Linq;
using Xamarin.Essentials;

namespace JaldaLin
{
    public static class SelmerelNetworkInfo
    {
        public static bool IsWiFiAvalable()
        {
            return Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi);
        }
    }
}
