/*
 * Paints a soft rectangular shadow with SkiaSharp. An inner rectangle is drawn first with the
 * shared paint. Four edge bands with linear gradients and four corner squares with radial
 * gradients then fade between ShadowColor and transparent toward the edges. ShadowWidth sets the
 * band size and a negative margin of half that width, so the drawing extends past the layout
 * bounds.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ShadowView : SKCanvasView
    {
        private float _shadowWidth;
        /// <summary>
        /// This is kept in a field so the drawing helpers can reach the current pass's canvas, and
        /// it is replaced on every paint.
        /// </summary>
        private SKCanvas _canvas;
        private readonly SKPaint _paint;
        private readonly SKColor _transparentColor;

        public float ShadowWidth
        {
            get { return _shadowWidth; }
            set
            {
                _shadowWidth = value;
                // ShadowColor has no setter logic, so a new colour shows only on the next repaint.
                Margin = -value / 2;
                InvalidateSurface();
            }
        }

        public SKColor ShadowColor { get; set; }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            var info = e.Info;
            _canvas = e.Surface.Canvas;
            _canvas.Clear();
            _paint.Color = ShadowColor;

            // Example: ShadowWidth 20 on a 200 by 100 surface gives top 30, bottom 80, right 170
            // and end 190. The inner rectangle is then (20,30)-(170,80).
            var shadowWidthMarginLeft = ShadowWidth / 2;
            var shadowWidthMarginTop = ShadowWidth + shadowWidthMarginLeft;
            var shadowWidthMarginBottom = info.Height - ShadowWidth;
            var shadowWidthMarginRight = info.Width - shadowWidthMarginTop;
            var shadowWidthMarginEnd = info.Width - shadowWidthMarginLeft;

            _canvas.DrawRect(new SKRect(ShadowWidth, shadowWidthMarginTop, shadowWidthMarginRight, shadowWidthMarginBottom), _paint);

            DrawLinearGradient(false, 0, 0, ShadowWidth, 0, shadowWidthMarginTop, ShadowWidth, shadowWidthMarginBottom);
            DrawLinearGradient(true, shadowWidthMarginRight, 0, shadowWidthMarginEnd, 0, shadowWidthMarginTop, shadowWidthMarginEnd, shadowWidthMarginBottom);
            DrawLinearGradient(false, ShadowWidth, shadowWidthMarginLeft, ShadowWidth, shadowWidthMarginTop, shadowWidthMarginLeft, shadowWidthMarginRight, shadowWidthMarginTop);
            DrawLinearGradient(true, ShadowWidth, shadowWidthMarginBottom, ShadowWidth, info.Height, shadowWidthMarginBottom, shadowWidthMarginRight, info.Height);

            DrawAngleRadius(ShadowWidth, shadowWidthMarginTop, 0, shadowWidthMarginLeft, ShadowWidth, shadowWidthMarginTop);
            DrawAngleRadius(ShadowWidth, shadowWidthMarginBottom, 0, shadowWidthMarginBottom, ShadowWidth, info.Height);
            DrawAngleRadius(shadowWidthMarginRight, shadowWidthMarginTop, shadowWidthMarginRight, shadowWidthMarginLeft, shadowWidthMarginEnd, shadowWidthMarginTop);
            DrawAngleRadius(shadowWidthMarginRight, shadowWidthMarginBottom, shadowWidthMarginRight, shadowWidthMarginBottom, shadowWidthMarginEnd, info.Height);
        }

        private void DrawLinearGradient(bool revertColor, float startX, float startY, float endX, float endY, float top, float right, float bottom)
        {
            // False runs transparent at the start point to ShadowColor at the end, and true
            // reverses this. Clamp holds the end colours past the line, and startX doubles as the
            // rectangle's left edge.
            _paint.Shader = SKShader.CreateLinearGradient(new SKPoint(startX, startY), new SKPoint(endX, endY), new[] { revertColor ? ShadowColor : _transparentColor, revertColor ? _transparentColor : ShadowColor }, null, SKShaderTileMode.Clamp);
            var bottomRight = new SKRect(startX, top, right, bottom);
            _canvas.DrawRect(bottomRight, _paint);
        }

        private void DrawAngleRadius(float x, float y, float left, float top, float right, float bottom)
        {
            // The centre sits on an inner corner, so the fade spans one shadow width out from it.
            _paint.Shader = SKShader.CreateRadialGradient(new SKPoint(x, y), ShadowWidth, new[] { ShadowColor, _transparentColor }, null, SKShaderTileMode.Clamp);
            var bottomRight = new SKRect(left, top, right, bottom);
            _canvas.DrawRect(bottomRight, _paint);
        }
    }
}
