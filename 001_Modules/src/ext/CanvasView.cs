/*
 * Skia canvas base class with separate X and Y zoom, and panning over a logical drawing of
 * CanvasWidth by CanvasHeight. Each axis's zoom stays between its Min and Max. The translation is
 * clamped so the drawing leaves no gap at its edges. A display point equals the logical point
 * times the scale plus the translation, and touch points are converted from device-independent
 * units by Density. The view is input-transparent, so a host forwards gestures to the Handle
 * methods, which convert points and call the virtual On hooks.
 */
using System;
using System.Drawing;
using Selmerel.UI.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Point = Xamarin.Forms.Point;

namespace JaldaLin
{
    //[A drawable canvas supports scaling and moving]
    public class CanvasView : SKCanvasView
    {
        /// <summary>
        /// Scale values captured when a pinch starts; a non-null instance means a pinch is in
        /// progress.
        /// </summary>
        private class Scaling
        {
            public float StartX;
            public float StartY;
        }

        protected class ScaleData
        {
            /// <summary>
            /// When set, ScaleRun leaves this axis's value unchanged.
            /// </summary>
            public bool Locked;
            public float Min = 1f;
            public float Max = 16f;
            public float Value = 1f;
        }

        private Scaling _scaling;
        protected ScaleData ScaleDataX;
        protected ScaleData ScaleDataY;
        public float ScaleValueY => ScaleDataY.Value;
        public float ScaleValueX => ScaleDataX.Value;
        /// <summary>
        /// Pixel offset of the drawing's origin on the display; SetTranslation keeps it at or below
        /// zero.
        /// </summary>
        public PointF CanvasTranslation;
        public float CanvasWidth;
        public float CanvasHeight;
        /// <summary>
        /// Static and set by every constructor, so all instances share the most recently read main
        /// display density.
        /// </summary>
        public static float Density { get; private set; }
        protected float DisplayWidth => (float)Width * Density;
        protected float DisplayHeight => (float)Height * Density;
        /// <summary>
        /// The fraction of the scaled drawing that fits on screen; for example, display 1000,
        /// canvas 500 and scale 4 give 0.5.
        /// </summary>
        public float RatioX => DisplayWidth / CanvasWidth / ScaleDataX.Value;
        public float RatioY => DisplayHeight / CanvasHeight / ScaleDataY.Value;

        protected CanvasView()
        {
            Density = (float) DeviceDisplay.MainDisplayInfo.Density;
            InputTransparent = true;
            ScaleDataX = new ScaleData();
            ScaleDataY = new ScaleData();
        }

        public void ScaleStart()
        {
            _scaling = new Scaling
            {
                StartX = ScaleDataX.Value,
                StartY = ScaleDataY.Value,
            };
        }

        public void ScaleStop()
        {
            _scaling = null;
        }

        public bool IsScaling => _scaling != null;
        public void ScaleRun(Point scaleOrigin, double scale)
        {
            // Without ScaleStart there is no starting scale, so the method calls Debugger.Break
            // and ignores the request.
            if (_scaling == null)
            {
                System.Diagnostics.Debugger.Break();
                return;
            }

            //[正規化目前縮放率]
            float dScaleX = ((float)scale - 1) * _scaling.StartX;
            // Each call adds (scale - 1) times the starting scale to the current value; for
            // example, start 2 and scale 1.1 add 0.2, so repeated updates build on each other.
            float dScaleY = ((float)scale - 1) * _scaling.StartY;
            
            //[目前中心點在繪製區域的座標]
            float x0 = (float)(DisplayWidth * scaleOrigin.X);
            float y0 = (float)(DisplayHeight * scaleOrigin.Y);
            // The origin is a fraction of the display; c is the logical point that lies under it
            // before zooming.
            PointF c = FromDisplay(new PointF(x0, y0));

            //[固定中心點，重設縮放倍率及繪畫位置]
            if (!ScaleDataX.Locked)
                ScaleDataX.Value = Math.Min(ScaleDataX.Max, Math.Max(ScaleDataX.Min, ScaleDataX.Value + dScaleX));
            if (!ScaleDataY.Locked)
                ScaleDataY.Value = Math.Min(ScaleDataY.Max, Math.Max(ScaleDataY.Min, ScaleDataY.Value + dScaleY));
            Console.WriteLine($"ScaleX:{ScaleDataX.Value}, ScaleY:{ScaleDataY.Value}");
            // After zooming, the translation is shifted so that c maps back to the same display
            // spot (x0, y0), which keeps the pinch centre fixed.
            var p = ToDisplay(c);
            var t = new PointF(CanvasTranslation.X - (p.X - x0), CanvasTranslation.Y - (p.Y - y0));
            SetTranslation(t);
        }

        protected void TranslateTo(Point delta)
        {
            // The delta is converted to pixels and subtracted from the translation, which
            // SetTranslation then clamps.
            float dx = ((float)delta.X) * Density;
            float dy = ((float)delta.Y) * Density;
            var t = new PointF(CanvasTranslation.X - dx, CanvasTranslation.Y - dy);
            SetTranslation(t);
        }

        private void SetTranslation(PointF t)
        {
            //[不能讓畫布空出來，只有一端貼齊銀幕就可以了; xmax/ymax零代表貼齊設備...]
            float xmax = ScaleDataX.Value * CanvasWidth - DisplayWidth;
            float ymax = ScaleDataY.Value * CanvasHeight - DisplayHeight;
            // The translation ranges from -xmax to 0; for example, scale 2, canvas 500 and display
            // 800 give xmax 200, so t.X lies in [-200, 0].
            t.X = Math.Max(Math.Min(t.X, 0), -xmax);
            t.Y = Math.Max(Math.Min(t.Y, 0), -ymax);
            // When the drawing fits on an axis, it is pinned to that axis's edge. This also covers
            // a negative xmax, where the clamp above could leave a positive offset.
            if (RatioX >= 1f)
                t.X = 0f;
            if (RatioY >= 1f)
                t.Y = 0f;
            Console.WriteLine($"xmax:{xmax}, ymax:{ymax}, t:{t}");
            CanvasTranslation = t;
        }

        /// <summary>
        /// Hooks for subclasses; the points they receive are already in logical coordinates, except
        /// in OnMoved, which gets the raw touch arguments.
        /// </summary>
        protected virtual void OnTapped(PointF point){ }
        protected virtual void OnPressed(PointF point){ }
        protected virtual void OnMoved(TouchActionEventArgs args){ }
        protected virtual void OnLongPress(PointF point) { }
        protected virtual void OnReleased(){ }

        public void HandleTapped(Point point)
        {
            var fp = FromDisplay(point);
            OnTapped(fp);
        }

        public void HandlePressed(Point point)
        {
            var fp = FromDisplay(point);
            OnPressed(fp);
        }

        public void HandleMoved(TouchActionEventArgs args)
        {
            OnMoved(args);
        }

        public void HandleLongPress(Point point)
        {
            var fp = FromDisplay(point);
            OnLongPress(fp);
        }

        public void HandleReleased()
        {
            OnReleased();
        }

        /// <summary>
        /// Converts logical coordinates to pixels; the inverse of the private FromDisplay.
        /// </summary>
        public SKPoint ToDisplay(PointF location)
        {
            float x = location.X * ScaleDataX.Value + CanvasTranslation.X;
            float y = location.Y * ScaleDataY.Value + CanvasTranslation.Y;
            return new SKPoint(x, y);
        }

        public PointF FromDisplay(Point point)
        {
            // Device-independent units times Density give pixels; translation and scale are then
            // undone.
            var p = new PointF((float)point.X * Density, (float)point.Y * Density);
            return FromDisplay(p);
        }

        private PointF FromDisplay(PointF p)
        {
            float x = (p.X - CanvasTranslation.X) / ScaleDataX.Value;
            float y = (p.Y - CanvasTranslation.Y) / ScaleDataY.Value;
            return new PointF(x, y);
        }
    }
}
