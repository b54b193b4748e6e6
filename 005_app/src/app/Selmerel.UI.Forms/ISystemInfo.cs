namespace JaldaLin
{
    public interface ISystemInfo
    {
        bool DeveloperMode { get; set; }

        bool VirtualDevice { get; }

        bool IsAndroid { get; }

        bool IsIOS { get; }

        bool IsWindows { get; }

        bool IsPhone { get; }

        bool IsMaui { get; }

        bool IsForms { get; }

        string AppVersion { get; }

        string AppDataDirectory { get; }

        string CacheDirectory { get; }

        bool IsNext { get; }

        int AppBuild { get; }

        bool IsForeground { get; set; }

        bool IsOnline { get; set; }

        string DeviceName { get; }

        string InstallationId { get; }
    }
}
