// Stands in for Xamarin.Essentials.Screenshot, ScreenshotResult and ScreenshotFormat. The screen is text and
// draws no pixels, so a capture is an empty frame of the display's size, encoded with SkiaSharp.
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Xamarin.Essentials
{
    public enum ScreenshotFormat
    {
        Png
    }

    public static class Screenshot
    {
        public static Task<ScreenshotResult> CaptureAsync()
        {
            var info = DeviceDisplay.MainDisplayInfo;
            return Task.FromResult(new ScreenshotResult((int)info.Width, (int)info.Height));
        }
    }

    public class ScreenshotResult
    {
        internal ScreenshotResult(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public Task<Stream> OpenReadAsync(ScreenshotFormat format)
        {
            using (var bitmap = new SKBitmap(Width, Height))
            {
                bitmap.Erase(SKColors.Empty);
                using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                {
                    return Task.FromResult<Stream>(new MemoryStream(data.ToArray()));
                }
            }
        }
    }
}
