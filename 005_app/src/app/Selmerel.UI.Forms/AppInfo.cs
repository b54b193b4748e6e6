using System;

namespace JaldaLin
{
    /// <summary>
    /// The app's name and version as its screens show them: the installed package (Xamarin.Essentials.AppInfo),
    /// with the Next name in Next builds.
    /// </summary>
    public static class AppInfo
    {
        private const String NextName = "JaldaLin Next";

        public static String AppName => SystemInfo.Current.IsNext ? NextName : Xamarin.Essentials.AppInfo.Name;

        public static String PackageName => Xamarin.Essentials.AppInfo.PackageName;

        public static String VersionString => Xamarin.Essentials.AppInfo.VersionString;

        public static String BuildString => Xamarin.Essentials.AppInfo.BuildString;

        /// <summary>A text that names the app, with the app's own name in Next builds.</summary>
        public static String ToNext(String text)
        {
            return SystemInfo.Current.IsNext && text != null ? text.Replace(Xamarin.Essentials.AppInfo.Name, NextName) : text;
        }

        public static String GetAppVersionString(bool withBuild = false)
        {
            return withBuild ? $"{VersionString} ({BuildString})" : VersionString;
        }
    }
}
