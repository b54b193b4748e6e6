namespace JaldaLin
{
    /// <summary>The app's side of a Wi-Fi bridge login.</summary>
    public static class Wifi
    {
        /// <summary>The key this app answers a bridge's "enter app key" with; a setting, empty when none is set
        /// (the bridge then asks for its pairing PIN).</summary>
        public static string APP_KEY => Xamarin.Essentials.Preferences.Get("wifi_app_key", "", null);

        /// <summary>Lets the bridge join the Wi-Fi network it knows (station mode), keeping its access point on.</summary>
        public static System.Threading.Tasks.Task ConfigureNetworkToConnect2(bool keepAccessPoint)
        {
            return WifiSender.SendControlCommand(keepAccessPoint ? WifiMode.Ap | WifiMode.Client : WifiMode.Client);
        }
    }
}
