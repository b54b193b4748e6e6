namespace JaldaLin
{
    /// <summary>The app's side of a Wi-Fi bridge login.</summary>
    public static class Wifi
    {
        /// <summary>The key this app answers a bridge's "enter app key" with; a setting, empty when none is set
        /// (the bridge then asks for its pairing PIN).</summary>
        public static string APP_KEY => Xamarin.Essentials.Preferences.Get("wifi_app_key", "", null);
    }
}
