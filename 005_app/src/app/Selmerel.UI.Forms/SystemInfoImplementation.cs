/*
 * Answers ISystemInfo from Xamarin.Essentials device, app and file-system data, plus a few
 * settable flags that other code fills in. InstallationId is created on its first read and kept in
 * SelmerelPref.web_app_key, so later reads return the same id.
 */
using System;
using Xamarin.Essentials;

namespace JaldaLin
{
    public class SystemInfoImplementation : ISystemInfo
    {
        public bool DeveloperMode { get; set; }

        /// <summary>
        /// Any UWP run counts as virtual, as does an emulator or simulator on the other platforms.
        /// </summary>
        public bool VirtualDevice =>
            DeviceInfo.DeviceType == DeviceType.Virtual || IsWindows;

        public bool IsAndroid =>
            DeviceInfo.Platform == DevicePlatform.Android;

        public bool IsIOS =>
            DeviceInfo.Platform == DevicePlatform.iOS;

        public bool IsWindows =>
            DeviceInfo.Platform == DevicePlatform.UWP;

        public bool IsPhone =>
            DeviceInfo.Idiom == DeviceIdiom.Phone;

        public bool IsMaui => false;

        public bool IsForms => true;

        public string AppVersion =>
            AppInfo.VersionString;

        public string AppDataDirectory => FileSystem.AppDataDirectory;

        public string CacheDirectory => FileSystem.CacheDirectory;

        /// <summary>
        /// This is true when the lower-cased package name does not contain the substring app.
        /// </summary>
        public bool IsNext =>
            !AppInfo.PackageName.ToLower().Contains("app");

        public int AppBuild
        {
            get
            {
                // int.TryParse leaves buildNumber at 0 on failure, so a non-numeric build string
                // yields 0 after breaking into an attached debugger.
                if (!int.TryParse(AppInfo.BuildString, out var buildNumber))
                {
                    System.Diagnostics.Debugger.Break();
                }
                return buildNumber;
            }
        }

        public bool IsForeground { get; set; }

        public bool IsOnline { get; set; }

        public string DeviceName => $"{DeviceInfo.Platform} {DeviceInfo.Name}";

        public string InstallationId
        {
            get
            {
                var id = SelmerelPref.web_app_key;
                if (id == null)
                {
                    // A new Guid in its default format with the dashes removed gives 32 hex
                    // digits. It is stored before returning, so the id stays stable.
                    id = Guid.NewGuid().ToString().Replace("-", "");
                    SelmerelPref.web_app_key = id;
                }
                return id;
            }
        }
    }
}
