// Stands in for Xamarin.Essentials.Share, ShareFileRequest and ShareFile: prints what would be shared.
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            Console.WriteLine($"[share] {request.Title}: {request.File?.FullPath} ({request.File?.ContentType})");
            return Task.CompletedTask;
        }
    }

    public class ShareFileRequest
    {
        public ShareFileRequest()
        {
        }

        public ShareFileRequest(ShareFile file)
        {
            File = file;
        }

        public string Title { get; set; }

        public ShareFile File { get; set; }

        public Rectangle PresentationSourceBounds { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
        }

        public ShareFile(string fullPath, string contentType)
        {
            FullPath = fullPath;
            ContentType = contentType;
        }

        public string FullPath { get; }

        public string ContentType { get; set; }
    }
}
