/*
 * Draws a translucent black arc over the wheel sector that contains SelectedAngle, on an
 * input-transparent canvas. Nothing is drawn while SelectedAngle is negative or falls in one of
 * the small gaps between sectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace JaldaLin
{
    public class ColorWheelSectorsView : SKCanvasView
    {
        private float _maxRadius;
        private SKPoint _center;
        /// <summary>
        /// Degrees in Skia's frame, clockwise from the positive X axis because Y points down; -1
        /// means no selection.
        /// </summary>
        public double SelectedAngle = -1;

        /// <summary>
        /// Start and end degrees of each sector, with gaps of about two degrees between neighbours;
        /// the last sector wraps through 0°.
        /// </summary>
        private readonly List<Tuple<float, float>> _sectors = new List<Tuple<float, float>>
        {
            new Tuple<float, float>(256, 284.8f),
            new Tuple<float, float>(286.8f, 315),
            new Tuple<float, float>(317, 345),
            new Tuple<float, float>(61, 118),
            new Tuple<float, float>(120.5f, 163),
            new Tuple<float, float>(165.5f, 193.5f),
            new Tuple<float, float>(195.5f, 254),
            new Tuple<float, float>(347, 59)
        };

        public ColorWheelSectorsView()
        {
            InputTransparent = true;
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
        {
            base.OnPaintSurface(args);

            var info = args.Info;
            var canvas = args.Surface.Canvas;

            // Cleared before the early return, so resetting the selection erases the previous arc.
            canvas.Clear();

            if (SelectedAngle < 0)
            {
                return;
            }
            
            _center = new SKPoint(info.Rect.MidX, (float) info.Rect.MidY);
            var shortestMeasureLine = Math.Min(info.Width, info.Height);
            // The stroke is 6.2% of the shorter side, and the radius puts the stroke's centre near
            // the edge. For 500 px this gives a width of 31 and a radius of (500-31)/2+1.5 = 236.
            var lineWidth = shortestMeasureLine * 0.062f;
            _maxRadius = (shortestMeasureLine - lineWidth) / 2 + 1.5f;

            var points = GetSelectedSectorPoints();
            if (points == null)
            {
                return;
            }
            

            var paint = new SKPaint
            {
                StrokeWidth = lineWidth,
                IsAntialias = true,
                FilterQuality = SKFilterQuality.High,
                Style = SKPaintStyle.Stroke,
                Color = SKColors.Black.WithAlpha(80)
            };

            var path = new SKPath();
            path.MoveTo(points.Item1);
            // Every sector spans less than 180°, so the small clockwise arc from start to end
            // covers it.
            path.ArcTo(new SKPoint(_maxRadius, _maxRadius), 0, SKPathArcSize.Small, SKPathDirection.Clockwise, points.Item2);
            path.MoveTo(points.Item2);
            path.Close();
            
            canvas.DrawPath(path, paint);
        }

        private Tuple<SKPoint, SKPoint> GetSelectedSectorPoints()
        {
            // An angle in a gap, such as 285.5 just after 284.8, matches nothing and yields null,
            // so no arc is drawn.
            var found = _sectors.FirstOrDefault(a => IsBetween(a.Item1, a.Item2, (float) SelectedAngle));
            if (found == null)
            {
                return null;
            }

            var angleStart = (float)(found.Item1 * Math.PI / 180);
            var angleEnd = (float)(found.Item2 * Math.PI / 180);

            var start = new SKPoint(
                _center.X + (float) Math.Cos(angleStart) * _maxRadius,
                _center.Y + (float) Math.Sin(angleStart) * _maxRadius);
            var end = new SKPoint(
                _center.X + (float) Math.Cos(angleEnd) * _maxRadius,
                _center.Y + (float) Math.Sin(angleEnd) * _maxRadius);
            
            return new Tuple<SKPoint, SKPoint>(start, end);
        }

        /// <summary>
        /// Shifts end and mid so that start becomes 0 and negatives wrap. For (347, 59) and 10 this
        /// gives end 72 and mid 23, so 10 is inside. The start itself counts as inside and the end
        /// does not.
        /// </summary>
        private bool IsBetween(float start, float end, float mid)
        {
            end = end - start < 0 ? (end - start) + 360 : end - start;
            mid = mid - start < 0 ? (mid - start) + 360 : mid - start;

            return mid < end;
        }
    }
}
