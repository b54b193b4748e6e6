// Stand-in for Xamarin.Android's Android.Graphics, Android.Media, Android.Views, Android.Locations, Android.Provider,
// Android.Manifest and AndroidX.Core (FileProvider, LocationManagerCompat): the members part 007 calls.
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Bluetooth = "android.permission.BLUETOOTH";
            public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
            public const string BluetoothAdvertise = "android.permission.BLUETOOTH_ADVERTISE";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}

namespace Android.Locations
{
    public class LocationManager : Java.Lang.Object
    {
    }
}

namespace AndroidX.Core.Location
{
    public static class LocationManagerCompat
    {
        public static bool IsLocationEnabled(Android.Locations.LocationManager locationManager) => true;
    }
}

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            return Android.Net.Uri.Parse($"content://{authority}/files/{Path.GetFileName(file.ToString())}");
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            ToArgb = argb;
        }

        public int ToArgb { get; }

        public static Color Transparent => new Color(0);
    }

    public class Bitmap : Java.Lang.Object
    {
        internal SKBitmap Skia { get; }

        internal Bitmap(SKBitmap skia)
        {
            Skia = skia;
        }

        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream)
        {
            using (var data = Skia.Encode(format.Skia, quality))
            {
                if (data == null)
                {
                    return Task.FromResult(false);
                }
                data.SaveTo(stream);
            }
            return Task.FromResult(true);
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            internal SKEncodedImageFormat Skia { get; }

            private CompressFormat(SKEncodedImageFormat skia)
            {
                Skia = skia;
            }

            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
        }
    }

    public static class BitmapFactory
    {
        public static Task<Bitmap> DecodeFileAsync(string pathName) => DecodeFileAsync(pathName, null);

        // With InJustDecodeBounds only the size is read into the options and no bitmap is returned.
        public static Task<Bitmap> DecodeFileAsync(string pathName, Options opts)
        {
            if (opts != null && opts.InJustDecodeBounds)
            {
                using (var codec = SKCodec.Create(pathName))
                {
                    opts.OutWidth = codec?.Info.Width ?? -1;
                    opts.OutHeight = codec?.Info.Height ?? -1;
                }
                return Task.FromResult<Bitmap>(null);
            }
            var skia = SKBitmap.Decode(pathName);
            return Task.FromResult(skia == null ? null : new Bitmap(skia));
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int OutWidth { get; internal set; }
            public int OutHeight { get; internal set; }
        }
    }
}

namespace Android.Media
{
    // No speaker: the player checks its source and plays nothing.
    public class MediaPlayer : Java.Lang.Object
    {
        private string _source;

        public void SetDataSource(string path) => _source = path;

        public void SetDataSource(Android.Content.Context context, Android.Net.Uri uri) => _source = System.Uri.UnescapeDataString(uri.ToString());

        public void Prepare()
        {
            if (_source == null || !File.Exists(_source))
            {
                throw new IOException($"Prepare failed: {_source}");
            }
        }

        public void Start()
        {
        }
    }
}

namespace Android.Views
{
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public class MotionEvent : Java.Lang.Object
    {
        private readonly float _x;
        private readonly float _y;

        public MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            _x = x;
            _y = y;
        }

        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action;
        public int ActionIndex => 0;

        public int GetPointerId(int pointerIndex) => pointerIndex;
        public float GetX(int pointerIndex) => _x;
        public float GetY(int pointerIndex) => _y;
    }

    public class View : Java.Lang.Object
    {
        private IOnTouchListener _touchListener;

        public int Left { get; set; }
        public int Top { get; set; }
        public Android.Graphics.Color BackgroundColor { get; private set; }

        public void GetLocationOnScreen(int[] location)
        {
            location[0] = Left;
            location[1] = Top;
        }

        public void SetOnTouchListener(IOnTouchListener listener) => _touchListener = listener;

        public void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color;

        // The finger: hands the event to the listener set on the view.
        public bool DispatchTouchEvent(MotionEvent e) => _touchListener?.OnTouch(this, e) ?? false;

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }
}
