namespace JaldaLin
{
    /// <summary>
    /// The addresses the remote control (and its developer Tiamat host) and the Exhibition Player use; runs and tests
    /// point them at 127.0.0.1.
    /// </summary>
    public static partial class SelmerelPref
    {
        public static string remotecontrol_host
        {
            get => Pref.Get("remotecontrol_host", "127.0.0.1");
            set => Pref.Set("remotecontrol_host", value);
        }

        public static int remotecontrol_port
        {
            get => Pref.Get("remotecontrol_port", 8080);
            set => Pref.Set("remotecontrol_port", value);
        }

        public static string tiamat_host
        {
            get => Pref.Get("tiamat_host", "");
            set => Pref.Set("tiamat_host", value);
        }

        public static string player_base_url
        {
            get => Pref.Get("player_base_url", PelreZo.DownloadHelper.DefaultBaseUrl);
            set => Pref.Set("player_base_url", value);
        }
    }
}
