using System.Net;

namespace JaldaLin
{
    /// <summary>Where pass-on control sends on the network: the address the setting "pass_control_address" gives
    /// (default 127.0.0.1), never a broadcast.</summary>
    public static class PeerNetwork
    {
        public const string AddressSetting = "pass_control_address";

        public static IPAddress Address => IPAddress.Parse(Xamarin.Essentials.Preferences.Get(AddressSetting, "127.0.0.1", null));
    }
}
