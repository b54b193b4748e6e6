/*
 * Draws a pannable, zoomable map of targets on a SkiaSharp surface and turns touches into actions
 * on them. Each paint clears the surface, lets the base class apply its translation, then draws
 * the optional background photo, a grid and every map item in list order, so later items appear on
 * top. Taps are hit-tested against item rectangles split into one column per map module, and the
 * result is dispatched by module type. When Unlocked, a press selects one item, a move drags that
 * item instead of panning, and release deselects it. AddTarget and RemoveTarget edit the shared
 * map's item list and persist it through MapService.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace JaldaLin
{
    public class TargetsCanvasView : CanvasView
    {
        private const string TAG = "TargetsCanvasView";
        /// <summary>
        /// Side of one module cell in map units; an item's hit box is ICON_SIZE per module wide and
        /// 1.25 × ICON_SIZE (120) tall, and the same value goes into each drawing context.
        /// </summary>
        public const float ICON_SIZE = 96;

        /// <summary>
        /// Map being shown and edited; its Items order is both draw order and hit-test order, and
        /// its Modules list fixes the columns of every item.
        /// </summary>
        private readonly TargetMap _map;

        public bool Unlocked { get; set; }
        private TargetMapBackground MapBackground => _map.Background;

        public TargetsCanvasView(TargetMap map)
        {
            _map = map;
            // Zoom on both axes is bounded to 1–4 and starts at 2.
            ScaleDataX.Max = ScaleDataY.Max = 4;
            ScaleDataX.Min = ScaleDataY.Min = 1;
            ScaleDataX.Value = ScaleDataY.Value = 2;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Without a background the canvas matches the display; with one it takes the photo's
            // stored size, so at zoom 1 the photo is drawn at that size.
            if (_map.Background == null)
            {
                CanvasWidth = DisplayWidth;
                CanvasHeight = DisplayHeight;
            }
            else
            {
                CanvasWidth = _map.Background.Size.Width;
                CanvasHeight = _map.Background.Size.Height;
            }

            InvalidateSurface();
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
        {
            SKCanvas canvas = args.Surface.Canvas;
            canvas.Clear();

            // call base to apply translations
            base.OnPaintSurface(args);
            // Later draws paint over earlier ones, so targets sit above the grid, which sits above
            // the photo.
            DrawCanvasBackground(canvas);
            DrawGrid(canvas);

            DrawTargets(canvas);
        }

        private void DrawCanvasBackground(SKCanvas canvas)
        {
            if (MapBackground == null)
                return;

            if (string.IsNullOrEmpty(MapBackground.Data))
                return;

            // The stored base64 photo is decoded again on every paint.
            using (var stream = new MemoryStream(Convert.FromBase64String(MapBackground.Data)))
            using (SKBitmap bitmap = SKBitmap.Decode(stream))
            {
                // Opacity is expected in 0–1 and becomes an alpha byte, e.g. 0.5 → 127 after
                // truncation; white paint carrying only alpha fades the bitmap.
                SKPaint paint = new SKPaint { Color = SKColors.White.WithAlpha((byte)(MapBackground.Opacity * 255)) };
                // The translation wraps only this draw and is undone afterwards, leaving the
                // canvas state unchanged for the grid and targets drawn next.
                canvas.Translate(CanvasTranslation.X, CanvasTranslation.Y);
                // Destination is the canvas size times the zoom; width and height are truncated to
                // int before multiplying, e.g. 1000.7 × 2 gives 2000.
                canvas.DrawBitmap(bitmap, new SKRect(0, 0, (int)CanvasWidth * ScaleValueX, (int)CanvasHeight * ScaleValueY), paint);
                canvas.Translate(-CanvasTranslation.X, -CanvasTranslation.Y);
            }
        }

        protected override async void OnTapped(PointF point)
        {
            base.OnTapped(point);

            Logger.Info(TAG, $"point:{point}");
            // Item and module column under the tap; a miss returns null and None and the tap is
            // ignored, and any module type not matched below also does nothing.
            var (item, mode) = GetItemAndModuleFromPoint2(point);
            if (item == null)
                return;

            // Get target
            ITarget target = DataService.Instance.GetTarget(item.TargetId);

            // Tapped on brightness module, show popup
            if (mode == TargetMapModuleType.Brightness)
            {
                TargetBrightnessPopup popup = new TargetBrightnessPopup(target);
                await SelmerelNavigation.Current.ShowPopup(popup);
                return;
            }

            // Tapped on identify
            if (mode == TargetMapModuleType.Identify)
            {
                // The new identify state is the inverse of the target's current flag.
                LightIdentifyHelper.SetIdentifyForTarget(target, !target.IsIdentifyActive);
                return;
            }

            // Tapped on edit program
            if (mode == TargetMapModuleType.EditProgram)
            {
                TargetNavigation.EditLastProgram(target);
                return;
            }

            // Manage
            if (mode == TargetMapModuleType.Manage)
            {
                DataService.Instance.SelectTarget(target);
                return;
            }
        }

        protected override void OnPressed(PointF point)
        {
            base.OnPressed(point);
            Logger.Info(TAG, $"point:{point}");

            // Select item if unlocked
            if (!Unlocked)
                return;

            // When locked, nothing is selected, so later moves pan the view.
            SelectItem(point);
        }

        protected override void OnMoved(TouchActionEventArgs args)
        {
            base.OnMoved(args);

            // Do not move if scaling
            if (IsScaling)
                return;

            Logger.Info(TAG, $"args.Location:{args.Location}");

            // Find selected target
            TargetMapItem item = _map.Items.FirstOrDefault(i => i.IsSelected);

            // No selected target, translate view
            if (item == null)
            {
                // With no item selected, a drag pans the whole view.
                TranslateTo(args.Delta);
                return;
            }

            // Translate item
            float x = (float)(item.Location.X - args.Delta.X * CanvasView.Density / ScaleValueX);
            float y = (float)(item.Location.Y - args.Delta.Y * CanvasView.Density / ScaleValueY);
            item.Location = new PointF(x, y);
        }

        protected override void OnReleased()
        {
            base.OnReleased();
            Logger.Info(TAG, $"");
            // Release clears the selection so the next move pans again.
            UnselectItem();
        }

        private void SelectItem(PointF point)
        {
            // Find item
            var (item, module) = GetItemAndModuleFromPoint2(point);
            if (item == null)
                return;

            // Unselect current 
            foreach (var i in _map.Items)
            {
                // Clearing every other item keeps at most one selected, which OnMoved relies on
                // when it takes the first selected item.
                if (i != item)
                    i.IsSelected = false;
            }

            item.IsSelected = true;
            // Moving the item to the end of Items makes it draw last, on top of the others.
            BringToFront(item);
            InvalidateSurface();
        }

        private void UnselectItem()
        {
            // Find selected item
            TargetMapItem item = _map.Items.FirstOrDefault(i => i.IsSelected);
            if (item == null)
                return;

            item.IsSelected = false;
            BringToFront(item);
        }

        private void BringToFront(TargetMapItem item)
        {
            // Remove then Add moves the item to the list's end; the set of items is unchanged,
            // only the order.
            _map.Items.Remove(item);
            _map.Items.Add(item);
        }

        private void DrawTargets(SKCanvas canvas)
        {
            // Draw targets
            foreach (var item in _map.Items)
            {
                PointF location = new PointF(item.Location.X, item.Location.Y);
                // The stored location goes through ToDisplay before drawing, the same conversion
                // the grid lines use.
                SKPoint point = ToDisplay(location);
                MapDrawContext drawContext = new MapDrawContext(canvas, _map.Modules, ICON_SIZE, ScaleValueX, ScaleValueY);
                // The target is looked up by UniqueId on each paint, so the drawing follows the
                // data service's current state.
                ITarget target = DataService.Instance.FindTarget(t => t.UniqueId == item.TargetId);
                // Unselected items get a transparent highlight, leaving only the selected one in
                // the accent colour.
                Color selectedColor = item.IsSelected ? SelmerelColors.AccentColor : Color.Transparent;
                MapDraw.DrawTarget(drawContext, target, point, selectedColor);
            }
        }

        private void DrawGrid(SKCanvas canvas)
        {
            // Lines are white at alpha 80 of 255.
            SKPaint strokePaint = new SKPaint() { Color = SKColors.White.WithAlpha(80), StrokeWidth = 2, StrokeCap = SKStrokeCap.Round };
            float width = (float)CanvasWidth;
            float height = (float)CanvasHeight;
            int count = 50;

            // Horizontal lines
            int vcount = count / (width > height ? 1 : 2);
            // Horizontal lines run for i = 1..49 from -height with step height/5 in landscape or
            // 4·height/50 otherwise; with height 1000 that is y from -800 to 8800, or from -920 to
            // 2920.
            for (int i = 1; i < count; i++)
            {
                // Calc pixel values
                float y = -height + height / count * i * (width > height ? 10 : 4);
                SKPoint p0 = ToDisplay(new PointF(-width, y));
                // Each horizontal line spans from -width to 3 × width in canvas units.
                SKPoint p1 = ToDisplay(new PointF(width * 2 + width, y));
                canvas.DrawLine(new SKPoint(p0.X, p0.Y), new SKPoint(p1.X, p1.Y), strokePaint);

                // Vertical lines
                if (i < vcount)
                {
                    // Vertical step is 4·width/vcount: with width 1000, landscape gives x from
                    // -920 to 2920 and portrait from -840 to 2840, each line running from -height
                    // to 3 × height.
                    float x = -width + width / vcount * i * 4;
                    SKPoint p2 = ToDisplay(new PointF(x, -height));
                    SKPoint p3 = ToDisplay(new PointF(x, height * 2 + height));
                    canvas.DrawLine(new SKPoint(p2.X, p2.Y), new SKPoint(p3.X, p3.Y), strokePaint);
                }
            }
        }

        public void AddTarget(ITarget target, PointF location)
        {
            // A target already on the map is not added twice; redraw and save still run.
            if (_map.Items.FirstOrDefault(i => i.TargetId == target.UniqueId) == null)
            {
                TargetMapItem item = new TargetMapItem(target);
                item.Location = new PointF(location.X, location.Y);
                _map.Items.Add(item);
            }

            InvalidateSurface();
            MapService.Instance.Save();
        }

        public void RemoveTarget(ITarget target)
        {
            TargetMapItem item = _map.Items.FirstOrDefault(i => i.TargetId == target.UniqueId);
            // A target not on the map leaves Items unchanged but still triggers redraw and save.
            if (item != null)
                _map.Items.Remove(item);
            InvalidateSurface();
            MapService.Instance.Save();
        }

        /// <summary>
        /// Walks Items in list order and returns the first item whose box contains the point,
        /// compared directly against stored item locations, together with the module of the column
        /// hit.
        /// </summary>
        private (TargetMapItem item, TargetMapModuleType mode) GetItemAndModuleFromPoint2(PointF point)
        {
            var modules = _map.Modules;
            int n = modules.Count;

            foreach (var item in _map.Items)
            {
                // Get item loctaion
                SKRect bounds = new SKRect(item.Location.X, item.Location.Y, item.Location.X + ICON_SIZE * n, item.Location.Y + ICON_SIZE * 1.25f);

                // Check if point is inside item bounds
                if (point.X < bounds.Left || point.X > bounds.Right || point.Y < bounds.Top || point.Y > bounds.Bottom)
                    continue;

                // Calculate item
                float width = bounds.Width;
                // Column is the horizontal offset scaled to n columns, e.g. n 4 gives width 384,
                // and an offset of 200 → 200·4/384 = 2.08 → index 2.
                int index = (int)((point.X - bounds.Left) * n / width);
                // A point exactly on the right edge yields n, so it is clamped to the last column.
                if (index >= n)
                    index = n - 1;
                var module = modules[index];
                return (item, module);
            }

            return (null, TargetMapModuleType.None);
        }
    }
}
