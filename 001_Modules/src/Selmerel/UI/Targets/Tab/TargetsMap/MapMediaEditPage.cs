/*
 * Lets the user adjust an image loaded from a file path before saving it. The bitmap is decoded
 * off the main thread when the page appears, drawn to fill an SKCanvasView with alpha taken from a
 * slider, and can be rotated a quarter turn at a time. Every paint snapshots the surface into
 * _image, and Done encodes that snapshot as PNG into the app data folder. Callers await
 * GetEditedImage, whose task gets the saved path from Done, or null when the page disappears
 * first.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;

namespace JaldaLin
{
    public class MapMediaEditPage : ContentPage
    {
        readonly SKCanvasView _canvas;
        SKBitmap _bitmap;
        SKImage _image;

        readonly TaskCompletionSource<string> _tcs;
        readonly string _path;

        Grid _grid = null;
        readonly Slider _slider;

        public MapMediaEditPage(string path)
        {
            BackgroundColor = Colors.Black;
            _tcs = new TaskCompletionSource<string>();
            _path = path;

            _canvas = new SKCanvasView();
            _canvas.PaintSurface += PaintSurfaceHandler;
            
            // The slider's range of 1 to 255 is used directly as the paint's alpha byte; the
            // default of 127 draws the image at about half opacity.
            _slider = new Slider(1, 255, 127);
            _slider.ValueChanged += OpacityChangedHandler;

            // The canvas sits in an Auto row between two Star rows, so its height comes from the
            // HeightRequest set by UpdateCanvasHeight.
            Content = _grid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition{Height = GridLength.Star},
                    new RowDefinition{Height = GridLength.Auto},
                    new RowDefinition{Height = GridLength.Star},
                    new RowDefinition{Height = GridLength.Auto},
                    new RowDefinition{Height = 40},
                }
            };
            _grid.Children.Add(_canvas, 0, 1);
            _grid.Children.Add(_slider, 0, 3);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadBitmap();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // TrySetResult does nothing if Done already completed the task, so a saved path is not
            // overwritten by null.
            _tcs.TrySetResult(null);
        }

        void OpacityChangedHandler(object sender, ValueChangedEventArgs e)
        {
            _canvas.InvalidateSurface();
        }

        void LoadBitmap()
        {
            Task.Run(() =>
            {
                _bitmap = SKBitmap.Decode(_path);
                Device.InvokeOnMainThreadAsync(() =>
                {
                    UpdateCanvasHeight();
                    ToolbarItems.Add(new ToolbarItem() { Text = "Rotate", Command = new Command(RotateHandler) });
                    ToolbarItems.Add(new ToolbarItem() { Text = "Done", Command = new Command(DoneHandler)});
                });
            });
        }

        public Task<string> GetEditedImage()
        {
            return _tcs.Task;
        }

        async void DoneHandler()
        {
            var path = System.IO.Path.Combine(FileSystem.AppDataDirectory, $"{Guid.NewGuid()}.png");
            using (var image = _image)
            {
                using (var data = image.Encode(SKEncodedImageFormat.Png, 80))
                {
                    using (var stream = File.OpenWrite(path))
                    {
                        data.SaveTo(stream);
                    }
                }
            }

            // The path is set before popping, so the OnDisappearing raised by the pop cannot
            // replace it with null.
            _tcs.TrySetResult(path);
            await Navigation.PopAsync();
            _bitmap.Dispose();
        }

        void RotateHandler()
        {
            var prev = _bitmap;
            _bitmap = Rotate(_bitmap);
            prev.Dispose();
            UpdateCanvasHeight();
            _canvas.InvalidateSurface();
        }

        void PaintSurfaceHandler(object sender, SKPaintSurfaceEventArgs e)
        {
            if (_bitmap == null)
            {
                return;
            }

            e.Surface.Canvas.Clear();
            using (var paint = new SKPaint())
            {
                paint.Color = new SKColor(0, 0, 0, (byte)_slider.Value);
                e.Surface.Canvas.DrawBitmap(_bitmap, e.Info.Rect, paint);
            }

            _image?.Dispose();
            _image = e.Surface.Snapshot();
        }

        SKBitmap Rotate(SKBitmap bitmap)
        {
            var rotated = new SKBitmap(bitmap.Height, bitmap.Width, false);
            using (var surface = new SKCanvas(rotated))
            {
                // Translating then rotating maps (x, y) to (newWidth - y, x): a 400x300 bitmap
                // becomes 300x400, with its left edge along the top.
                surface.Translate(rotated.Width, 0);
                surface.RotateDegrees(90);
                surface.DrawBitmap(bitmap, 0, 0);
            }
            return rotated;
        }

        void UpdateCanvasHeight()
        {
            var width = _canvas.Width;
            // Keeps the bitmap's aspect ratio: a 360-wide canvas showing a 400x300 bitmap gets
            // height 270.
            _canvas.HeightRequest = width * ((double)_bitmap.Height / _bitmap.Width);
        }
    }
}
