// Stand-in for Xamarin.Android's Android.Net and Android.Net.Wifi, Android.Text.Format: a phone whose Wi-Fi is on but
// joined to no network and sees no access point (no Wi-Fi bridge is simulated).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Android.Net
{
    public partial class Uri : Java.Lang.Object
    {
        private readonly string _value;

        private Uri(string value)
        {
            _value = value;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static string Encode(string s) => System.Uri.EscapeDataString(s);

        public override string ToString() => _value;
    }

    public class Network : Java.Lang.Object
    {
    }

    public enum TransportType
    {
        Cellular = 0,
        Wifi = 1
    }

    public enum NetCapability
    {
        Internet = 12
    }

    public class NetworkCapabilities : Java.Lang.Object
    {
        private readonly TransportType _transport;

        internal NetworkCapabilities(TransportType transport)
        {
            _transport = transport;
        }

        public bool HasTransport(TransportType transportType) => transportType == _transport;
    }

    public class NetworkRequest : Java.Lang.Object
    {
        internal string Ssid { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly NetworkRequest _request = new NetworkRequest();

            public Builder AddTransportType(TransportType transportType) => this;

            public Builder RemoveCapability(NetCapability capability) => this;

            public Builder SetNetworkSpecifier(Android.Net.Wifi.WifiNetworkSpecifier specifier)
            {
                _request.Ssid = specifier.Ssid;
                return this;
            }

            public NetworkRequest Build() => _request;
        }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        private readonly List<NetworkCallback> _callbacks = new List<NetworkCallback>();
        private Network _bound;

        // No network is active: the phone is not joined to any Wi-Fi.
        public Network ActiveNetwork => null;

        public NetworkCapabilities GetNetworkCapabilities(Network network) => network == null ? null : new NetworkCapabilities(TransportType.Wifi);

        public bool BindProcessToNetwork(Network network)
        {
            _bound = network;
            return true;
        }

        // The requested access point is never in range, so OnAvailable is not called.
        public void RequestNetwork(NetworkRequest request, NetworkCallback networkCallback)
        {
            _callbacks.Add(networkCallback);
        }

        public void UnregisterNetworkCallback(NetworkCallback networkCallback)
        {
            if (!_callbacks.Remove(networkCallback))
            {
                throw new ArgumentException("NetworkCallback was not registered");
            }
        }

        public class NetworkCallback : Java.Lang.Object
        {
            public virtual void OnAvailable(Network network)
            {
            }
        }
    }
}

namespace Android.Net.Wifi
{
    public class ScanResult : Java.Lang.Object
    {
        public string Ssid { get; internal set; }
    }

    public class WifiInfo : Java.Lang.Object
    {
        public string SSID => "<unknown ssid>";

        public int IpAddress => 0;
    }

    public class WifiConfiguration : Java.Lang.Object
    {
        public string Ssid { get; set; }
        public string PreSharedKey { get; set; }
        public Java.Util.BitSet AllowedKeyManagement { get; set; }
        public int NetworkId { get; internal set; } = -1;
    }

    public class WifiNetworkSpecifier : Java.Lang.Object
    {
        internal string Ssid { get; private set; }
        internal string Passphrase { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly WifiNetworkSpecifier _specifier = new WifiNetworkSpecifier();

            public Builder SetSsid(string ssid)
            {
                _specifier.Ssid = ssid;
                return this;
            }

            public Builder SetWpa2Passphrase(string passphrase)
            {
                _specifier.Passphrase = passphrase;
                return this;
            }

            public WifiNetworkSpecifier Build() => _specifier;
        }
    }

    public class WifiManager : Java.Lang.Object
    {
        public const string ScanResultsAvailableAction = "android.net.wifi.SCAN_RESULTS";

        private readonly List<WifiConfiguration> _configured = new List<WifiConfiguration>();
        private int _nextId;

        public WifiInfo ConnectionInfo { get; } = new WifiInfo();

        // No access point is in range.
        public IList<ScanResult> ScanResults => new List<ScanResult>();

        public IList<WifiConfiguration> ConfiguredNetworks => new List<WifiConfiguration>(_configured);

        public bool StartScan()
        {
            Task.Delay(500).ContinueWith(t => Android.App.Application.Context.SendBroadcast(new Android.Content.Intent(ScanResultsAvailableAction)));
            return true;
        }

        public int AddNetwork(WifiConfiguration config)
        {
            config.NetworkId = _nextId++;
            _configured.Add(config);
            return config.NetworkId;
        }

        public bool RemoveNetwork(int netId) => _configured.RemoveAll(c => c.NetworkId == netId) > 0;

        public bool EnableNetwork(int netId, bool attemptConnect) => _configured.Exists(c => c.NetworkId == netId);

        public bool Disconnect() => true;

        public bool Reconnect() => true;

        public bool SaveConfiguration() => true;

        public MulticastLock CreateMulticastLock(string tag) => new MulticastLock();

        public class MulticastLock : Java.Lang.Object
        {
            private int _count;

            public void Acquire() => _count++;

            public void Release()
            {
                if (_count == 0)
                {
                    throw new InvalidOperationException("MulticastLock under-locked");
                }
                _count--;
            }
        }
    }
}

namespace Android.Text.Format
{
    public static class Formatter
    {
        // The int holds the address in network order read little-endian, as Android's WifiInfo gives it.
        public static string FormatIpAddress(int ipv4Address)
        {
            return $"{ipv4Address & 0xFF}.{(ipv4Address >> 8) & 0xFF}.{(ipv4Address >> 16) & 0xFF}.{(ipv4Address >> 24) & 0xFF}";
        }
    }
}
