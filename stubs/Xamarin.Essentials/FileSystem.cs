// Stands in for Xamarin.Essentials.FileSystem: the app's data and cache folders, under $JALDALIN_DATA
// (default ~/.local/share/jaldalin), created when first asked for.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => Folder("files");

        public static string CacheDirectory => Folder("cache");

        internal static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("JALDALIN_DATA");
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "jaldalin");
                }
                return root;
            }
        }

        internal static string Folder(string name)
        {
            var path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
