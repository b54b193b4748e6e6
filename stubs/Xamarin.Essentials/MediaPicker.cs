// Stands in for Xamarin.Essentials.MediaPicker, FileResult and FileBase: the photo picked from the gallery or
// taken with the camera is the file named by $JALDALIN_PICK_FILE; when that is unset or missing, the user cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        public static bool IsCaptureSupported => true;

        public static Task<FileResult> PickPhotoAsync() => Task.FromResult(Picked());

        public static Task<FileResult> CapturePhotoAsync() => Task.FromResult(Picked());

        private static FileResult Picked()
        {
            var path = Environment.GetEnvironmentVariable("JALDALIN_PICK_FILE");
            return string.IsNullOrEmpty(path) || !File.Exists(path) ? null : new FileResult(path);
        }
    }

    public class FileBase
    {
        public FileBase(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath)
            : base(fullPath)
        {
        }
    }
}
