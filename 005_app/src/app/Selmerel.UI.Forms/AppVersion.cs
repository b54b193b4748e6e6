using System;

namespace JaldaLin
{
    /// <summary>
    /// The app's version as the scan tool and the older screens show it.
    /// </summary>
    public static class AppVersion
    {
        public static String Version => AppInfo.VersionString;

        public static String GetAppVersionString(bool withBuild)
        {
            return AppInfo.GetAppVersionString(withBuild);
        }
    }
}
