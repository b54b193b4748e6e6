/*
 * Camera scanning panel that stacks the ZXing scanner, its default overlay, a torch toggle and a
 * close button in one Grid cell. Scanning starts in the constructor, and a timer asks the scanner
 * to refocus every two seconds. Each decoded barcode is raised through Scanned on the main thread.
 * Analysis then pauses for one second, so a code held in view isn't reported over and over.
 * Dispose only stops the timer; ScanPage removes the view from its layout.
 */
using System;
using System.Threading;

using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;
namespace JalreZo
{
    public class ScanView : Grid, IDisposable
    {
        public event Action<string> Scanned;
        private readonly ScanPage _parent;
        private readonly ZXingScannerView _scanner;
        private readonly ZXingDefaultOverlay _overlay;
        private Timer _timer;
        

        public ScanView(ScanPage parent)
        {
            _parent = parent;
            // TryHarder spends more decoding effort, TryInverted also tries inverted images, and
            // AutoRotate lets the decoder try rotated codes.
            _scanner = new ZXingScannerView
            {
                Options =
                {
                    TryInverted = true,
                    TryHarder = true,
                    AutoRotate = true
                }
            };
            _scanner.OnScanResult += OnScanResult;

            // The overlay's own flash button is shown only when the device has a torch. The
            // separate torch button below is always added.
            _overlay = new ZXingDefaultOverlay
            {
                TopText = "Hold your phone up to the barcode",
                ShowFlashButton = _scanner.HasTorch,
            };
            _overlay.FlashButtonClicked += (sender, e) =>
            {
                _scanner.IsTorchOn = !_scanner.IsTorchOn;
            };

            this.Children.Add(_scanner);
            this.Children.Add(_overlay);

            //flash button
            var torch = new ImageScanButton(Color.Yellow)
            {
                Source = ResourceHelper.GetImageSource("ic_action_brightness_high.png"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End
            };
            torch.Clicked += (c, e) => { _scanner.IsTorchOn = !_scanner.IsTorchOn; };
            this.Children.Add(torch);

            //close button
            var close = new ImageScanButton(Color.Chartreuse)
            {
                Source = ResourceHelper.GetImageSource("ic_action_accept.png"),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End
            };
            // Closing goes through the page so it can remove, dispose and forget this view.
            close.Clicked += (c, e) => { _parent.StopScan(); };
            this.Children.Add(close);

            _scanner.IsScanning = true;

            StartTimer();
        }

        private void OnScanResult(Result result)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _scanner.IsAnalyzing = false;

                Scanned?.Invoke(result.Text);
 
                // While IsAnalyzing is false, further frames are ignored; it is turned back on
                // after one second.
                await System.Threading.Tasks.Task.Delay(1000);
                _scanner.IsAnalyzing = true;
            });
        }


        private void StartTimer()
        {
            if (_timer != null)
            {
                System.Diagnostics.Debugger.Break();
                return;
            }

            _timer = new Timer(TimerHandler);
            // The first tick comes after 2000 ms, then one every 2000 ms. Ticks arrive on a pool
            // thread, so TimerHandler marshals to the main thread.
            _timer.Change(2000, 2000);
        }

        private void StopTimer()
        {
            if (_timer == null)
                return;

            _timer.Dispose();
            _timer = null;
        }

        private void TimerHandler(object state)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                _scanner.AutoFocus();
            });
        }

        public void Dispose()
        {
            StopTimer();
        }
    }
}
