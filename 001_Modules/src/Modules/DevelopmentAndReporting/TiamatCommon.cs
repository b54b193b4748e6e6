using System;

namespace JaldaLin
{
    /// <summary>
    /// The developer Tiamat server's address, from the host the remote control page sets.
    /// </summary>
    public static class TiamatCommon
    {
        public static String GetUrl()
        {
            var host = SelmerelPref.tiamat_host;
            return string.IsNullOrEmpty(host) ? null : "http://" + host;
        }

        public static object GetInfo()
        {
            return new { host = SelmerelPref.tiamat_host, url = GetUrl() };
        }
    }
}
