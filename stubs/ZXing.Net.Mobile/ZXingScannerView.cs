// Stand-in for ZXing.Net.Mobile's Forms scanner view (ZXing.Net.Mobile.Forms.ZXingScannerView) and its scanning
// options. The "camera" is an image file named by $JALDALIN_CAMERA: while scanning, each new picture in that file
// (a new path or a newer write time) is one frame, decoded by ZXing.Net and handed to OnScanResult. The camera sees
// only while the view is on a page, and stops once the view is taken off it.
using System;
using System.IO;
using System.Threading;
using SkiaSharp;
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool TryInverted { get; set; }
        public bool? TryHarder { get; set; }
        public bool? AutoRotate { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public const string CameraVariable = "JALDALIN_CAMERA";

        private Timer _frames;
        private string _lastFrame;
        private bool _isScanning;
        private bool _shown;
        private readonly object _gate = new object();

        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public ZXing.Mobile.MobileBarcodeScanningOptions Options { get; set; } = new ZXing.Mobile.MobileBarcodeScanningOptions();

        public bool IsTorchOn { get; set; }

        public bool HasTorch => false;

        public bool IsAnalyzing { get; set; } = true;

        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                _isScanning = value;
                _frames?.Dispose();
                _frames = value ? new Timer(_ => { lock (_gate) NextFrame(); }, null, 0, 250) : null;
            }
        }

        // A file has no lens to focus.
        public void AutoFocus()
        {
        }

        private void NextFrame()
        {
            Element element = this;
            while (element != null && !(element is Page))
                element = element.Parent;
            if (element == null && _shown)
                IsScanning = false;
            _shown |= element != null;

            var path = Environment.GetEnvironmentVariable(CameraVariable);
            if (element == null || !IsAnalyzing || string.IsNullOrEmpty(path) || !File.Exists(path))
                return;
            var frame = path + "@" + File.GetLastWriteTimeUtc(path).Ticks;
            if (frame == _lastFrame)
                return;
            _lastFrame = frame;

            var result = Decode(path);
            if (result != null)
                OnScanResult?.Invoke(result);
        }

        private Result Decode(string path)
        {
            using (var decoded = SKBitmap.Decode(path))
            {
                if (decoded == null)
                    return null;
                using (var bitmap = decoded.Copy(SKColorType.Bgra8888))
                {
                    var reader = new BarcodeReaderGeneric
                    {
                        AutoRotate = Options.AutoRotate ?? false,
                        Options = new DecodingOptions { TryHarder = Options.TryHarder ?? false, TryInverted = Options.TryInverted }
                    };
                    return reader.Decode(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                }
            }
        }
    }
}
