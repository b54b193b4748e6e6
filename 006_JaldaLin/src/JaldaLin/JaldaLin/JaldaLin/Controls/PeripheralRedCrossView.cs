/*
 * Draws a red X made of two diagonal strokes. The stroke width is one eighth of the canvas width,
 * and each end is inset by that width so the thick lines stay inside the canvas.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class PeripheralRedCrossView : SKCanvasView
    {
        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            var surface = e.Surface;
            var canvas = surface.Canvas;
            
            var info = e.Info;
            var rect = info.Rect;
           
            var width = rect.Width;
            var height = rect.Height;

            var path = new SKPath();

            // For example, a 40×40 canvas gives a 5 px stroke, with the diagonals running from
            // (5,5) to (35,35) and from (5,35) to (35,5).
            var strokeWidth = width / 8f;

            path.MoveTo(strokeWidth, strokeWidth);
            path.LineTo(width - strokeWidth, height - strokeWidth);
            // MoveTo starts a second contour, so the two diagonals are not joined by a connecting
            // segment.
            path.MoveTo(strokeWidth, height - strokeWidth);
            path.LineTo(width - strokeWidth, strokeWidth);

            var paint = new SKPaint
            {
                StrokeWidth = strokeWidth,
                IsAntialias = true,
                FilterQuality = SKFilterQuality.High,
                Style = SKPaintStyle.Stroke,
                StrokeCap = SKStrokeCap.Butt,
                Color = SKColors.Red
            };

            canvas.DrawPath(path, paint);
        }
    }
}
