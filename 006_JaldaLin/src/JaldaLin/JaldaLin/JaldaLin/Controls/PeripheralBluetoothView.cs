/*
 * Draws a stroked six-point zigzag path whose color shows a connection state: a fixed accent color
 * when connected, a fixed gray when disconnected, and a repeating fade between the two while
 * connecting. Setting State calls OnStateChanged. For a fixed state it stops any running "ColorTo"
 * animation and stores the color. For Connecting it starts RunAnimation, which loops while State
 * stays Connecting. Both paths write _currentColor and invalidate the surface, and OnPaintSurface
 * reads only that field to pick the paint color.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace JaldaLin
{
    public partial class PeripheralBluetoothView : SKCanvasView
    {
        #region Private fields

        private PeripheralConnectionState _state;
        private const int ANIMATION_LENGTH = 400;

        #endregion

        public PeripheralBluetoothView()
        {
            ActiveColor = SelmerelColors.AccentColor;
            InactiveColor = Color.FromRgb(113, 113, 113);

            // Starts gray, so a paint before any State assignment shows the inactive color.
            _currentColor = InactiveColor;
        }

        public PeripheralConnectionState State
        {
            get => _state;
            set
            {
                _state = value;
                OnStateChanged();
            }
        }

        private void OnStateChanged()
        {
            switch (State)
            {
                case PeripheralConnectionState.Disconnected:
                case PeripheralConnectionState.Connected:
                    // Stopping the tween first keeps a running fade from replacing the fixed color
                    // set just below.
                    this.AbortAnimation("ColorTo");

                    if (State == PeripheralConnectionState.Connected)
                        _currentColor = ActiveColor;
                    else
                        _currentColor = InactiveColor;

                    InvalidateSurface();
                    break;
                case PeripheralConnectionState.Connecting:
                    RunAnimation();
                    break;
            }
        }

        private async void RunAnimation()
        {
            // Setting Connecting again while a fade is running returns here, so only one loop
            // runs.
            if (this.AnimationIsRunning("ColorTo"))
                return;

            while (State == PeripheralConnectionState.Connecting)
            {
                // Each pass fades toward the opposite color, for example gray to accent and then
                // accent back to gray, giving a pulse.
                Color endValue = _currentColor == ActiveColor
                    ? InactiveColor
                    : ActiveColor;

                Action<Color> callback = (color) =>
                {
                    // Frames that arrive after the state has left Connecting are dropped, so they
                    // cannot overwrite the fixed color chosen in OnStateChanged.
                    if (State != PeripheralConnectionState.Connecting)
                        return;

                    _currentColor = color;

                    InvalidateSurface();
                };

                // Each pass takes ANIMATION_LENGTH (400 ms), and the loop checks State again after
                // every pass.
                await this.ColorTo(_currentColor, endValue, callback, ANIMATION_LENGTH);
            }
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            var surface = e.Surface;
            var canvas = surface.Canvas;
            var info = e.Info;
            var rect = info.Rect;

            var width = rect.Width;
            var height = rect.Height;

            // Rect is integer-sized, so the x values use integer division. For a 36×36 canvas:
            // stroke 2, x1 9, x2 18, x3 30, startY 32, y1 2, y2 10, y3 26, y4 34.
            var strokeWidth = width / 18f;
            var x1 = (int) width / 4;
            var x2 = (int) width / 2;
            var x3 = (int) (width / 6 * 5);

            // Taking off two stroke widths keeps the thick line inside the top and bottom edges.
            var startY = height - 2 * strokeWidth;
            var y1 = strokeWidth;
            var y2 = startY / 4 + strokeWidth;
            var y3 = startY / 4 * 3 + strokeWidth;
            var y4 = height - strokeWidth;

            // The path runs from the upper left to the lower right, down to the bottom center, up
            // the center to the top, to the upper right, and ends at the lower left.
            var path = new SKPath();
            path.MoveTo(x1, y2);
            path.LineTo(x3, y3);
            path.LineTo(x2, y4);
            path.LineTo(x2, y1);
            path.LineTo(x3, y2);
            path.LineTo(x1, y3);

            var paint = new SKPaint
            {
                StrokeWidth = strokeWidth,
                IsAntialias = true,
                FilterQuality = SKFilterQuality.High,
                Style = SKPaintStyle.Stroke,
                StrokeCap = SKStrokeCap.Butt,
                Color = _currentColor.ToSKColor()
            };

            canvas.DrawPath(path, paint);
        }
    }
}
