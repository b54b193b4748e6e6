/*
 * Draws a color wheel on a Skia canvas. Every pixel inside an inner radius is colored from HSV,
 * with hue taken from its angle around the center, saturation from its distance, and value fixed
 * at full. Around the wheel, eight colored arc segments are stroked on a ring, each running
 * between points computed from a fixed angle list. The paint handler recomputes all sizes from the
 * surface on every paint. DrawDividers must run after _center and _maxRadius are set, because the
 * arcs read the points it fills.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using static Xamarin.CommunityToolkit.UI.Views.Expander;

namespace JaldaLin
{
    public class DeveloperColorWheelRenderingPage : SelmerelPage
    {
        SKCanvasView _wheel;

        float _size;

        float _radius1;

        float _radius2;

        float _maxRadius;

        SKPoint _center;

        readonly int[] _colorAngles = new[]
        {
            255, 285, 315, 345, 60, 120, 165, 195
        };

        readonly SKColor[] _colorValues;

        readonly List<SKPoint> _points;

        readonly List<int> _ang = new List<int>();

        TrueColor c = new TrueColor();

        public DeveloperColorWheelRenderingPage() : base()
        {
            _points = new List<SKPoint>();

            foreach (var i in _colorAngles)
            {
                // Each listed angle becomes a pair, the angle minus 3 followed by the angle
                // itself, which gives 16 points; for example, 255 yields 252 and 255.
                _ang.Add(i - 3);
                _ang.Add(i);
            }

            _wheel = new SKCanvasView();
            _wheel.PaintSurface += WheelPaintSurfaceHandler;
            SetScrollContent(_wheel);

            _colorValues = new[] {
                (SKColor)TrueColorFactory.RED.GetSRGBUInt(),
                (SKColor)TrueColorFactory.ORANGE.GetSRGBUInt(),
                (SKColor)TrueColorFactory.YELLOW.GetSRGBUInt(),
                (SKColor)TrueColorFactory.GREEN.GetSRGBUInt(),
                (SKColor)TrueColorFactory.CYAN.GetSRGBUInt(),
                (SKColor)TrueColorFactory.BLUE.GetSRGBUInt(),
                (SKColor)TrueColorFactory.VIOLET.GetSRGBUInt(),
                (SKColor)TrueColorFactory.PINK.GetSRGBUInt()
            };
        }

        void WheelPaintSurfaceHandler(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKCanvas canvas = args.Surface.Canvas;

            _center = new SKPoint(info.Rect.MidX, info.Rect.MidY);
            _size = Math.Min(info.Width, info.Height);
            // For a 400x600 surface: _size is 400, _radius2 is 200*0.15 = 30, _radius1 is 200-60 =
            // 140, and _maxRadius is 140+15+20 = 175.
            _radius2 = _size / 2 * 0.15f;
            _radius1 = _size / 2 - _radius2 * 2;
            _maxRadius = _radius1 + _radius2 / 2 + 20;

            canvas.Clear();

            int rr = 1;

            SKPaint fillPaint = new SKPaint();

            // Visits every pixel in steps of 1 and draws a circle of radius 1 at each one inside
            // the disc, so the loop cost grows with the whole surface area.
            for (var x = 0; x < info.Width; x += rr)
                for (var y = 0; y < info.Height; y += rr)
                {
                    // Offsets are taken as center minus pixel, using integer halves of the width
                    // and height.
                    var dx = info.Width / 2 - x;
                    var dy = info.Height / 2 - y;

                    var d = GetPointDistance(dx, dy);

                    if (d > _radius1) continue;

                    var a = GetPointAngle(dx, dy);

                    // Hue runs opposite to the angle from GetPointAngle, so it increases in the
                    // other rotational direction.
                    var hue = 360f - a;

                    // Saturation grows linearly from 0 at the center to 1 at _radius1; for
                    // example, a pixel 70 px out with _radius1 of 140 gets 0.5.
                    var sat = Math.Min(d, _radius1) / _radius1;

                    var val = 1f;
                    var hsv = new[]
                    {
                        (float)hue,
                        (float)sat,
                        (float)val
                    };
                    
                    c.SetHSV(hsv);

                    fillPaint.Color = (SKColor)c.GetSRGBUInt();
                    canvas.DrawCircle(x, y, rr, fillPaint);
                }

            DrawDividers();

            SKPaint p = new SKPaint
            {
                StrokeWidth = _radius2,
                IsAntialias = true,
                FilterQuality = SKFilterQuality.High,
                Style = SKPaintStyle.Stroke,
            };

            // Each arc runs from the second point of pair i to the first point of pair i+1 and
            // takes color i. The modulo wraps pair 7 back to point 0.
            for (var i = 0; i < _points.Count / 2; i++)
            {
                SKPath path = new SKPath();
                p.Color = _colorValues[i];

                var s = _points[i * 2 + 1];
                var n = (i * 2 + 2) % _points.Count;
                var e = _points[n];

                path.MoveTo(s);
                // The arc radius equals the radius at which the points were placed, and the stroke
                // width _radius2 turns the arc into a band.
                path.ArcTo(new SKPoint(_maxRadius, _maxRadius), 0f, SKPathArcSize.Small, SKPathDirection.Clockwise, e);
                path.MoveTo(e);
                path.Close();

                canvas.DrawPath(path, p);
            }
        }

        void DrawDividers()
        {
            _points.Clear();

            foreach (var angle in _ang)
            {
                // Converts degrees to radians; because Skia's y axis points down, increasing
                // angles move clockwise on screen.
                var angleRadians = (float)(angle * Math.PI / 180);

                var np = new SKPoint(
                        _center.X + (float)Math.Cos(angleRadians) * _maxRadius,
                        _center.Y + (float)Math.Sin(angleRadians) * _maxRadius);

                _points.Add(np);
            }
        }

        float GetPointDistance(float dx, float dy) => (float)Math.Sqrt(dx * dx + dy * dy);

        /// <summary>
        /// Turns an offset into an angle in the 0..360 range from the arctangent, adjusted for each
        /// sign quadrant. For example, dx 10, dy 10 gives 90-45 = 45; dx 10, dy -10 gives 45+90 =
        /// 135; dx -10, dy -10 gives 90-45+180 = 225; dx -10, dy 10 gives 45+270 = 315.
        /// </summary>
        static float GetPointAngle(float dx, float dy)
        {
            var angle = (float)(Math.Atan(dy / dx) * 180 / Math.PI);

            if (dx >= 0 && dy >= 0)
            {
                angle = 90 - angle;
            }
            else if (dx >= 0 && dy < 0)
            {
                angle = Math.Abs(angle) + 90;
            }
            else if (dx < 0 && dy < 0)
            {
                angle = 90 - (angle) + 180;
            }
            else if (dx < 0 && dy >= 0)
            {
                angle = Math.Abs(angle) + 270;
            }

            return angle;
        }
    }
}
