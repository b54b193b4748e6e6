// Stands in for Xamarin.Essentials.Connectivity, NetworkAccess and ConnectionProfile, read from this machine's
// network interfaces. The phone's link to the bridges (simulated on this machine) is its Wi-Fi, so any
// interface that is up, loopback included, counts as Wi-Fi; Internet access needs one that is not loopback.
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Local,
        Internet
    }

    public enum ConnectionProfile
    {
        WiFi
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var up = UpInterfaces();
                if (up.Any(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                {
                    return NetworkAccess.Internet;
                }
                return up.Length > 0 ? NetworkAccess.Local : NetworkAccess.None;
            }
        }

        public static IEnumerable<ConnectionProfile> ConnectionProfiles
            => UpInterfaces().Length > 0 ? new[] { ConnectionProfile.WiFi } : new ConnectionProfile[0];

        private static NetworkInterface[] UpInterfaces()
            => NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up
                || n.NetworkInterfaceType == NetworkInterfaceType.Loopback).ToArray();
    }
}
