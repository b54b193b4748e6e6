using System;

namespace JaldaLin
{
    /// <summary>
    /// The firmware and release-notes server that DownloadHelper names. Its default is the address the code names;
    /// $JALDALIN_DOWNLOAD_SERVER (e.g. http://127.0.0.1:8000) changes the default, a stored value wins.
    /// </summary>
    public static partial class SelmerelPref
    {
        public static string download_server
        {
            get => Pref.Get("download_server", Environment.GetEnvironmentVariable("JALDALIN_DOWNLOAD_SERVER") ?? "update.vendor.example");
            set => Pref.Set("download_server", value);
        }
    }
}
