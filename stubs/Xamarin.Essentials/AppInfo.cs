// Stands in for Xamarin.Essentials.AppInfo and VersionTracking: the installed app's package, name and version.
namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string Name => "JaldaLin";

        // The name the app's screens show (CoreNavbar reads it here).
        public static string AppName => Name;

        public static string PackageName => "com.lanromex.jaldalin10";

        public static string VersionString => "2.0.8";

        public static string BuildString => "212";
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => AppInfo.VersionString;

        public static string CurrentBuild => AppInfo.BuildString;
    }
}
