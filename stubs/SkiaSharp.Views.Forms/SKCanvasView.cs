// Stand-in for SkiaSharp.Views.Forms: SKCanvasView paints into an in-memory SkiaSharp surface of the view's size,
// so the app's drawing code runs; SKPaintSurfaceEventArgs; the Forms-to-Skia conversions.
using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKSurface Surface { get; }
        public SKImageInfo Info { get; }
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info) { Surface = surface; Info = info; }
    }

    public class SKCanvasView : View
    {
        public static readonly BindableProperty IgnorePixelScalingProperty = BindableProperty.Create(nameof(IgnorePixelScaling), typeof(bool), typeof(SKCanvasView), false);
        public static readonly BindableProperty EnableTouchEventsProperty = BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        public bool IgnorePixelScaling { get => (bool)GetValue(IgnorePixelScalingProperty); set => SetValue(IgnorePixelScalingProperty, value); }
        public bool EnableTouchEvents { get => (bool)GetValue(EnableTouchEventsProperty); set => SetValue(EnableTouchEventsProperty, value); }

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        // The pixel size of the surface: the laid-out size, else the requested size.
        public SKSize CanvasSize
        {
            get
            {
                double w = Width > 0 ? Width : WidthRequest, h = Height > 0 ? Height : HeightRequest;
                return new SKSize((float)Math.Max(0, Math.Ceiling(w)), (float)Math.Max(0, Math.Ceiling(h)));
            }
        }

        // The last painted picture, for the screen or a test to look at.
        public SKImage LastImage { get; private set; }

        private bool _painting;

        // Paints now into a fresh surface of CanvasSize; nothing happens while the view has no size. An invalidation
        // from inside the paint handler is the next frame's business (the platform draws it later), not a nested paint.
        public void InvalidateSurface()
        {
            var size = CanvasSize;
            if (size.Width < 1 || size.Height < 1 || _painting)
                return;
            _painting = true;
            try
            {
                var info = new SKImageInfo((int)size.Width, (int)size.Height, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
                using (var surface = SKSurface.Create(info))
                {
                    if (surface == null)
                        return;
                    OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
                    surface.Canvas.Flush();
                    LastImage?.Dispose();
                    LastImage = surface.Snapshot();
                }
            }
            finally
            {
                _painting = false;
            }
        }

        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e) => PaintSurface?.Invoke(this, e);

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }

    public static class Extensions
    {
        public static SKColor ToSKColor(this Color color) =>
            new SKColor(Round(color.R), Round(color.G), Round(color.B), Round(color.A));

        private static byte Round(double v) => (byte)Math.Round(v * 255);

        public static SKPoint ToSKPoint(this Point point) => new SKPoint((float)point.X, (float)point.Y);

        public static SKRect ToSKRect(this Rect rect) => new SKRect((float)rect.Left, (float)rect.Top, (float)rect.Right, (float)rect.Bottom);
    }
}
