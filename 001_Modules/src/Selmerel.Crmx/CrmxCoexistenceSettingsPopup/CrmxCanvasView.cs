/*
 * Draws the channel model on a pannable, zoomable Skia canvas and turns taps into changes of the
 * model's blocked flags. Frequencies map to a fixed 1000-unit-wide canvas through FromFreq and
 * ToFreq, then through the base class's ToDisplay for the current pan and zoom. The area above the
 * middle line shows the single channels and is the only tappable area; the area below shows the
 * Wi-Fi bands as half ovals. After every tap the band flags are recomputed from their channels, so
 * both layers agree.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class CrmxCanvasView : CanvasView
    {
        public readonly CrmxCanvasModel Model;
        /// <summary>
        /// Vertical half-height of the rectangle each band's oval is drawn in; it is also the
        /// length of the band's side lines below the middle.
        /// </summary>
        private const int HW = 110;

        public CrmxCanvasView() : base()
        {
            Model = new CrmxCanvasModel();
            ScaleDataY = new ScaleData { Locked = true };
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Width is fixed at 1000 so FromFreq's range fits with a margin: 2402 maps to 50 and
            // 2495 to 980. Height follows the display.
            CanvasWidth = 1000;
            CanvasHeight = DisplayHeight;
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
        {
            base.OnPaintSurface(args);

            SKCanvas c = args.Surface.Canvas;
            c.Clear();
            
            var canvasWidth = CanvasWidth; // 1000
            var canvasHeight = CanvasHeight;
            var middle = canvasHeight / 2;

            SKRect Oval(CrmxCanvasModel.WifiChannel channel)
            {
                return ToDisplayFromFreq(channel.Low, middle - HW, channel.High, middle + HW);
            }

            // With the fixed width, smallSize is 25, midSize 30 and bigSize 50 canvas units.
            // tinySize is a quarter of the canvas height and sets the height of the channel bars.
            var tinySize = middle / 2;
            var smallSize = canvasWidth / 40;
            var midSize = smallSize * 1.2f;
            var bigSize = smallSize * 2;

            var paint = new SKPaint
            {
                TextAlign = SKTextAlign.Center,
                Style = SKPaintStyle.Fill,
                Color = SKColors.Yellow,
                StrokeWidth = 4,
                StrokeCap = SKStrokeCap.Round
            };
            
            paint.Color = SKColors.Chartreuse;
            c.DrawLine(ToDisplayFromFreq(2402, middle), ToDisplayFromFreq(2480, middle), paint);

            // Each channel bar is one megahertz wide and sits above the middle line: red when
            // banned, gray when blocked, blue when free. Frequency labels appear only above zoom
            // 10 and channel numbers only above zoom 3.
            foreach (var ch in Model.BlockedChannels)
            {
                paint.Color = ch.Banned ? SKColors.Red : ch.Blocked ? SKColors.Gray : SKColors.Blue;
                var rect = ToDisplayFromFreq(ch.Freq, middle - tinySize, ch.Freq + 1, middle);
                c.DrawRect(rect, paint);
                
                paint.Color = SKColors.LightGray;
                c.DrawLine(ToDisplayFromFreq(ch.Freq, middle - tinySize), ToDisplayFromFreq(ch.Freq, middle), paint);
                c.DrawLine(ToDisplayFromFreq(ch.Freq + 1, middle - tinySize), ToDisplayFromFreq(ch.Freq + 1, middle), paint);
                
                if (ScaleDataX.Value > 10)
                {
                    paint.TextSize = smallSize;
                    c.DrawText($"{ch.Freq} Mhz", ToDisplayFromFreq(ch.Freq, middle - tinySize - smallSize), paint);
                }
                if (ScaleDataX.Value > 3)
                {
                    paint.TextSize = midSize;
                    c.DrawText($"{ch.Number}", ToDisplayFromFreq(ch.Freq + 0.5f, middle - tinySize - midSize), paint);
                }
            }

             
            // Fills are drawn in a first pass so the outlines and labels drawn in the second pass
            // stay visible where neighbouring bands overlap. Sweeping from 0 to 180 degrees draws
            // the lower half of each oval.
            foreach (var ch in Model.WifiChannels)
            {
                paint.Color = ch.Blocked ? SKColors.Red.WithAlpha(32) : SKColors.Green;
                c.DrawArc(Oval(ch), 0, 180, true, paint);
            }

            foreach (var ch in Model.WifiChannels)
            {
                paint.Color = ch.Blocked ? SKColors.Red : SKColors.White;
                paint.Style = SKPaintStyle.Stroke;
                paint.StrokeWidth = 3;
                c.DrawLine(ToDisplayFromFreq(ch.Low, middle), ToDisplayFromFreq(ch.Low, middle + HW), paint);
                c.DrawLine(ToDisplayFromFreq(ch.High, middle), ToDisplayFromFreq(ch.High, middle + HW), paint);
                c.DrawLine(ToDisplayFromFreq(ch.F0, middle + HW), ToDisplayFromFreq(ch.F0, middle + HW + 20), paint);
                c.DrawLine(ToDisplayFromFreq(ch.F0 - 0.1f, middle + HW + 20), ToDisplayFromFreq(ch.F0 + 0.1f, middle + HW + 20), paint);
                c.DrawArc(Oval(ch), 0, 180, true, paint);

                // The shared paint is switched back to fill with width 4 before the text, and the
                // next band starts from that state.
                paint.Style = SKPaintStyle.Fill;
                paint.StrokeWidth = 4;
                if (!ch.Blocked)
                {
                    paint.TextSize = smallSize;
                    c.DrawText($"{ch.Low} MHz", ToDisplayFromFreq(ch.Low, middle + HW + smallSize), paint);
                    c.DrawText($"{ch.High} MHz", ToDisplayFromFreq(ch.High, middle + HW + smallSize), paint);
                }

                paint.TextSize = bigSize;
                c.DrawText($"{ch.Index}", ToDisplayFromFreq(ch.F0, middle + HW + bigSize + 20), paint);
            }
        }

        protected override void OnTapped(PointF points)
        {
            var middle = CanvasHeight / 2;
            // Taps below the middle line, on the band drawing, are ignored.
            if (points.Y > middle)
            {
                return;
            }

            var f = ToFreq(points.X);

            // When zoomed out below 4, a tap toggles the band whose centre is nearest and copies
            // its flag to that band's non-banned channels.
            if (ScaleDataX.Value < 4)
            {
                var wifi = Model.FindWifiChannelFromF0(f);
                if (wifi == null)
                {
                    Debugger.Break();
                    return;
                }
                
                wifi.Blocked = !wifi.Blocked;
                Model.UpdateBlockedChannels(wifi);
            }
            else
            {
                var ch = Model.FindBlockedChannel(f);
                if (ch == null || ch.Banned)
                {
                    return;
                }
                var value = !ch.Blocked;
                ch.Blocked = value;

                // Neighbours up to (int)(8 / zoom) - 1 on each side follow the tapped channel.
                // Zoom 4 gives range 2, so one neighbour per side; zoom 8 or more gives none. A
                // lookup below 2402 returns the first channel, and the lc != ch check skips it
                // when it is the tapped channel.
                var range = (int)(8 / ScaleDataX.Value);
                for (int i = 1; i < range; i++)
                {
                    var lc = Model.FindBlockedChannel(f - i);
                    var rc = Model.FindBlockedChannel(f + i);
                    if ((lc != null) && (lc != ch) && (!lc.Banned))
                    {
                        lc.Blocked = ch.Blocked;
                    }
                    if ((rc != null) && (rc != ch) && (!rc.Banned))
                    {
                        rc.Blocked = ch.Blocked;
                    }
                }
            }
            
            // A band counts as blocked only when every channel in its range is blocked, so a
            // single free channel clears the band.
            foreach (var w in Model.WifiChannels)
            {
                w.Blocked = Model.FindChannelsByWifiChannel(w).All(ch => ch.Blocked);
            }
        }

        protected override void OnLongPress(PointF points)
        {
        }

        protected override void OnMoved(TouchActionEventArgs args)
        {
            TranslateTo(args.Delta);
        }

        private float FromFreq(float freq)
        {
            // 2402 MHz maps to x 50 and each megahertz adds 10 units, so 2480 lands at 830.
            return ((freq - 2402) * 10) + 50;
        }

        private int ToFreq(float x)
        {
            // Inverse of FromFreq, truncated to whole megahertz. For example, x 125 gives 2409.
            return (int)((x - 50) / 10) + 2402;
        }

        private SKPoint ToDisplayFromFreq(float freq, float y)
        {
            var x = FromFreq(freq);
            var point = new PointF(x, y);
            return ToDisplay(point);
        }

        private SKRect ToDisplayFromFreq(float freq0, float y0, float freq1, float y1)
        {
            // Both corners go through the same mapping, so the rectangle follows pan and zoom.
            var c0 = ToDisplayFromFreq(freq0, y0);
            var c1 = ToDisplayFromFreq(freq1, y1);

            return new SKRect(c0.X, c0.Y, c1.X, c1.Y);
        }
    }
}
