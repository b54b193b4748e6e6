/*
 * Draws the target being dragged onto a transparent Skia layer that sits above the map.
 * BeginDragging stores the target and draws it once, OnDragging moves it and sets whether it can
 * be dropped, and EndDragging clears it and returns the target with its last position. The target
 * field is shared by all three calls and by painting; while it is null, painting only clears the
 * canvas.
 */
using System.Drawing;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using Point = Xamarin.Forms.Point;

namespace JaldaLin
{
    public class MapOverlay : SKCanvasView
    {
        #region Constants
        private const string TAG = "MapOverlay";
        #endregion
        #region Fields
        private ITarget _target;
        private PointF _location;
        private bool _droppable;
        #endregion
        #region Constructors
        public MapOverlay()
        {
            Logger.Info(TAG);
            // Touch is turned off and input passes through this layer, so the gestures that drive
            // the drag reach the views under the overlay.
            EnableTouchEvents = false;
            InputTransparent = true;
        }
        #endregion

        #region Methods

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);
            Logger.Info(TAG);
            var canvas = e.Surface.Canvas;
            // The canvas is cleared on every paint, so the repaint that EndDragging requests after
            // nulling the target leaves the layer empty.
            canvas.Clear();

            if (_target == null)
            {
                return;
            }

            Logger.Info(TAG, $"Target:{_target}");

            // The stored location is in device-independent units, and the canvas is in pixels. For
            // example, location (100,200) at density 2 is drawn at (200,400).
            var location = new SKPoint(CanvasView.Density * _location.X, CanvasView.Density * _location.Y);
            var context = new MapDrawContext(canvas, new System.Collections.Generic.List<TargetMapModuleType>() { TargetMapModuleType.Target }, 96, CanvasView.Density, CanvasView.Density);
            var color = _droppable ? Color.Chartreuse : Color.Gray;
            MapDraw.DrawTarget(context, _target, location, color);
        }

        public void BeginDragging(ITarget target, double x, double y)
        {
            Logger.Info(TAG, $"target:{target}");
            if (_target != null)
            {
                System.Diagnostics.Debugger.Break();
            }

            _target = target;

            // Passing false makes the first frame gray, until a later OnDragging call reports that
            // the target can be dropped.
            OnDragging(x, y, false);
        }

        public (ITarget target, PointF location) EndDragging()
        {
            Logger.Info(TAG);
            var result = _target;
            _target = null;
            this.InvalidateSurface();

            // The returned location is whatever the last OnDragging call stored. Clearing the
            // target does not reset it.
            return (result, _location);
        }

        public void OnDragging(double x, double y, bool droppable)
        {
            Logger.Info(TAG, $"x:{x}, y:{y}");
            if (_target == null)
            {
                return;
            }

            var overlayPoint = UIUtils.GetLocationOnPage(this);
            // This converts page coordinates into overlay coordinates. A gesture at (150,300) over
            // an overlay placed at (50,100) gives (100,200).
            var gesturePoint = new Point(x - overlayPoint.X, y - overlayPoint.Y);
            _location = new PointF((float)gesturePoint.X, (float)gesturePoint.Y);
           
            _droppable = droppable;

            this.InvalidateSurface();
        }
        #endregion
    }
}
