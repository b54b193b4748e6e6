using System;

namespace JaldaLin
{
    /// <summary>
    /// The app's name and version as its screens show them: the installed package (Xamarin.Essentials.AppInfo);
    /// texts that name the app name the Next app in Next builds.
    /// </summary>
    public static class AppInfo
    {
        private const String NextName = "JaldaLin Next";

        public static String AppName => Xamarin.Essentials.AppInfo.AppName;

        public static String PackageName => Xamarin.Essentials.AppInfo.PackageName;

        public static String VersionString => Xamarin.Essentials.AppInfo.VersionString;

        public static String BuildString => Xamarin.Essentials.AppInfo.BuildString;

        /// <summary>A text that names the app, with the app's own name in Next builds.</summary>
        public static String ToNext(String text)
        {
            return SystemInfo.Current.IsNext && text != null ? text.Replace(AppName, NextName) : text;
        }

        public static String GetAppVersionString(bool withBuild = false)
        {
            return withBuild ? $"{VersionString} ({BuildString})" : VersionString;
        }
    }
}
