/*
 * Draws an interactive color wheel from three stacked layers in one grid: a wheel image, a Skia
 * canvas that highlights one outer sector, and a pointer image. A TouchEffect on the grid feeds
 * TouchActionHandler, which turns each touch into a distance and an angle from the wheel center.
 * Inside the inner radius, a touch moves the pointer and reports a hue/saturation/value triple to
 * the parent sheet. In the outer ring, a touch reports a sector color and sets _selectedAngle,
 * which WheelPaintSurfaceHandler reads to draw the highlight. Radii and center come from
 * OnSizeAllocated, and UpdatePointerFromHolder places the pointer from a color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class ColorWheelView : Grid
    {
        private readonly ColorWheelSheet _parent;
        private readonly Image _pointer;
        private readonly Image _wheel;
        private double _centerX;
        private double _centerY;
        private double _mainWheelRadius;
        private double _extendWheelRadius;
        private bool _touching;
        /// <summary>
        /// Id of the touch that began the current gesture; Moved, Released and Cancelled events
        /// from any other touch are ignored.
        /// </summary>
        private long _touchId;
        private readonly SKCanvasView _touchEffectSectorView;
        /// <summary>
        /// _maxRadius and _center are recomputed in each paint before GetSelectedSectorPoints reads
        /// them, so that method only gives correct points when called from the paint handler.
        /// </summary>
        private float _maxRadius;
        private SKPoint _center;

        /// <summary>
        /// Outer-ring sectors as start/end angles in degrees, measured in canvas space from the
        /// positive x axis with y pointing down, so angles grow clockwise. The last pair runs from
        /// 347 through 0 to 59, and the small gaps between neighbours belong to no sector.
        /// </summary>
        private readonly List<Tuple<float, float>> _sectors = new List<Tuple<float, float>>
            {new Tuple<float, float>(256, 284.8f), new Tuple<float, float>(286.8f, 315), new Tuple<float, float>(317, 345), new Tuple<float, float>(61, 118), new Tuple<float, float>(120.5f, 163.0f), new Tuple<float, float>(165.5f, 193.5f), new Tuple<float, float>(195.5f, 254), new Tuple<float, float>(347, 59)};
        
        /// <summary>
        /// Angle of the last outer-ring press in the sector scale, or -1 when nothing is
        /// highlighted; the paint handler draws nothing while it is -1.
        /// </summary>
        private double _selectedAngle = -1;

        public ColorWheelView(ColorWheelSheet parent)
        {
            _parent = parent;
            IsClippedToBounds = true;
            _wheel = new Image
            {
                Aspect = Aspect.AspectFit,
                InputTransparent = true
            };

            _pointer = new Image
            {
                InputTransparent = true,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 45,
                HeightRequest = 45
            };
            
            _wheel.Source = ResourceHelper.GetImageSource("color_wheel.png");

            _pointer.Source = ResourceHelper.GetImageSource("color_picker_pointer.png");

            // Overlay drawn above the wheel and below the pointer; it and both images are
            // input-transparent so touches reach the grid's TouchEffect.
            _touchEffectSectorView = new SKCanvasView
            {
                InputTransparent = true
            };
            _touchEffectSectorView.PaintSurface += WheelPaintSurfaceHandler;

            Children.Add(_wheel);
            Children.Add(_touchEffectSectorView);
            Children.Add(_pointer);
            
            var effect = new TouchEffect();
            effect.TouchAction += TouchActionHandler;
            Effects.Add(effect);
        }

        private void WheelPaintSurfaceHandler(object sender, SKPaintSurfaceEventArgs args)
        {
            var info = args.Info;
            var surface = args.Surface;
            var canvas = surface.Canvas;

            canvas.Clear();

            // Clearing comes before this check so that a reset selection erases a previously drawn
            // highlight on the next repaint.
            if (_selectedAngle == -1)
            {
                return;
            }
            
            _center = new SKPoint(info.Rect.MidX, (float)info.Rect.MidY);
            var minSize = Math.Min(info.Width, info.Height);
            var strokeWidth = minSize * 0.062f;
            // For a 400-pixel canvas the stroke is 24.8 wide and the radius is (400 - 24.8) / 2 +
            // 1.5 = 189.1, so the stroke's outer half ends 1.5 pixels past the canvas edge.
            _maxRadius = (minSize - strokeWidth) / 2.0f + 1.5f;

            var sectorPoints = GetSelectedSectorPoints();

            if (sectorPoints == null)
            {
                return;
            }
            
            var paint = new SKPaint
            {
                StrokeWidth = strokeWidth,
                IsAntialias = true,
                FilterQuality = SKFilterQuality.High,
                Style = SKPaintStyle.Stroke,
                Color = SKColors.Black.WithAlpha(80)
            };
            var path = new SKPath();
            path.MoveTo(sectorPoints.Item1);
            // Arc from the sector's start point to its end point along the same circle, clockwise
            // and the shorter way round; the black stroke has alpha 80 of 255, so it darkens the
            // sector instead of covering it.
            path.ArcTo(new SKPoint(_maxRadius, _maxRadius), 0, SKPathArcSize.Small, SKPathDirection.Clockwise,
                sectorPoints.Item2);
            path.MoveTo(sectorPoints.Item2);
            path.Close();
            canvas.DrawPath(path, paint);
        }

        private Tuple<SKPoint, SKPoint> GetSelectedSectorPoints()
        {
            // A selected angle in a gap between sectors, such as 285.5, matches none, and nothing
            // is drawn.
            var selectedSector = _sectors.FirstOrDefault(a => IsBetween(a.Item1, a.Item2, (float)_selectedAngle));

            if (selectedSector == null)
            {
                return null;
            }
            var startAngle = (float)(selectedSector.Item1 * Math.PI / 180.0);
            var endAngle = (float)(selectedSector.Item2 * Math.PI / 180.0);
            
            // Degrees become radians and then a point on the circle; with y growing downward, 90
            // degrees lies straight below the center.
            var startPoint = new SKPoint(_center.X+(float)Math.Cos(startAngle) * _maxRadius, _center.Y+ (float)Math.Sin(startAngle) * _maxRadius);
            var endPoint = new SKPoint(_center.X+(float)Math.Cos(endAngle) * _maxRadius, _center.Y + (float)Math.Sin(endAngle) * _maxRadius);

            return new Tuple<SKPoint, SKPoint>(startPoint, endPoint);
        }

        private bool IsBetween(float start, float end, float mid)
        {
            // Both bounds are shifted so that start becomes 0, which handles sectors that wrap
            // past 360: for (347, 59) and mid 10, end becomes 72 and mid 23, so 10 is inside. The
            // start angle itself counts as inside, the end angle does not.
            end = end - start < 0 ? (end - start) + 360 : end - start;
            mid = mid - start < 0 ? (mid - start) + 360 : mid - start;

            return mid < end;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Xamarin.Forms reports -1 before a real size is known; only real sizes update the
            // geometry.
            if (width <= -1 || height <= -1)
            {
                return;
            }
            
            // Geometry is taken from the wheel image, not the grid. A 300 by 300 wheel gives an
            // outer radius of 150 and an inner (holder) radius of 120, which is the boundary
            // between the pointer area and the sector ring.
            _centerX = _wheel.Width / 2.0;
            _centerY = _wheel.Height / 2.0;
            _extendWheelRadius = Math.Min(_wheel.Width, _wheel.Height) / 2;
            _mainWheelRadius = _extendWheelRadius * 0.80;
        }

        private void TouchActionHandler(object sender, TouchActionEventArgs args)
        {
            // Touch coordinates are made relative to the wheel's top-left, matching the center
            // computed in OnSizeAllocated.
            var x = args.Location.X - _wheel.X;
            var y = args.Location.Y - _wheel.Y;
            var dx = _centerX - x;
            var dy = _centerY - y;
            
            Console.WriteLine($"DX:{dx}, DY:{dy}, X:{x}, Y:{y}");
            
            var distance = Math.Sqrt(dx * dx + dy * dy);
            var angle = SelmerelUtils.GetPointAngle(dx, dy);
           
            if (args.Type == TouchActionType.Pressed)
            {
                // the outside of the holder's circle
                if (distance >= _mainWheelRadius)
                {
                    // Converts the helper's angle into the sector scale, wrapping negatives: an
                    // angle of 300 gives -30, then 330, which lies in the sector from 317 to 345.
                    // A press inside the inner circle clears the selection instead.
                    _selectedAngle = 270-angle;

                    if (_selectedAngle < 0 )
                    {
                        _selectedAngle = 360 + _selectedAngle;
                    }
                }
                else
                {
                    //reset
                    _selectedAngle = -1;
                }

                // The selection above is updated even for a press made while another gesture is
                // active, but only the first touch starts a gesture.
                if (_touching)
                {
                    return;
                }

                // Only presses inside the outer ring start a gesture; they trigger a repaint of
                // the highlight and lock the editor's scrolling until that touch ends.
                if (distance < _extendWheelRadius)
                {
                    _touching = true;

                    _touchEffectSectorView.InvalidateSurface();

                    _parent.SetEditorScrollEnabled(false);

                    _touchId = args.Id;

                    // the holder's circle
                    if (distance < _mainWheelRadius)
                    {
                        // The pointer is aligned to the top-left, so offsetting it by half its
                        // size centers it on the touch.
                        _pointer.TranslationX = x - _pointer.Width / 2;
                        _pointer.TranslationY = y - _pointer.Height / 2;

                        UpdateHolderFromMovingPointer(distance, angle);
                    }
                    else // the outside of the holder's circle
                    {
                        // In the ring, the color comes from the raw angle, not from the sector
                        // table.
                        var trueColor = ColorWheelCalc.GetColorByAngle(angle);
                        _parent.UpdateColorFromWheelSector(trueColor);
                    }
                }
                else
                {
                    Console.WriteLine($"ANGLE: {_selectedAngle}");

                    // Presses beyond the wheel notify the parent only when the selected angle lies
                    // strictly between 90 and 180.
                    if (_selectedAngle > 90 && _selectedAngle < 180)
                    {
                        _parent.WheelPressedOutside();
                    }
                }
            }
            else if (args.Type == TouchActionType.Moved)
            {
                if (!_touching)
                {
                    return;
                }

                if (_touchId != args.Id)
                {
                    return;
                }

                // Moves that leave the inner circle are dropped, so the pointer stays where it
                // last was inside it while the gesture continues.
                if (distance > _mainWheelRadius)
                {
                    return;
                }

                _pointer.TranslationX = x - _pointer.Width / 2;
                _pointer.TranslationY = y - _pointer.Height / 2;

                UpdateHolderFromMovingPointer(distance, angle);
            }
            else if (args.Type == TouchActionType.Cancelled || args.Type == TouchActionType.Released)
            {
                if (!_touching)
                {
                    return;
                }

                if (_touchId != args.Id)
                {
                    return;
                }

                // Ending the owning touch re-enables the editor's scrolling and allows a new
                // gesture to start.
                _parent.SetEditorScrollEnabled(true);

                _touching = false;
            }
        }

        private void UpdateHolderFromMovingPointer(double distance, double angle)
        {
            _pointer.IsVisible = true;
            var hue = 360 - (float)angle;
            // Hue is 360 minus the angle, saturation is the distance as a share of the inner
            // radius capped at 1, and value is fixed at 1: a touch 60 from the center with a 120
            // radius gives saturation 0.5.
            var saturation = (float)(Math.Min(distance, _mainWheelRadius) / _mainWheelRadius);
            var hsv = new[] {hue, saturation, 1f};
            _parent.UpdateColorFromMovingPointer(hsv);
        }

        public async void UpdatePointerFromHolder(TrueColor color)
        {
            // The pointer is hidden both for a null color and for black; a null color also leaves
            // the pointer's position unchanged.
            _pointer.IsVisible = color?.IsBlack == false;
            
            if (color == null)
            {
                return;
            }

            var pointerRadius = _pointer.Width / 2;
            var hsv = color.GetHSV();
            // Hue 0 points straight up and grows clockwise, and saturation scales the distance
            // from the center: hue 90 with saturation 0.5, radius 120 and center (150, 150) gives
            // (210, 150).
            var x = _centerX + Math.Sin((hsv[0] * Math.PI / 180.0)) * _mainWheelRadius * hsv[1];
            var y = _centerY - Math.Cos((hsv[0] * Math.PI / 180.0)) * _mainWheelRadius * hsv[1];
            _pointer.TranslationX = x - pointerRadius;
            _pointer.TranslationY = y - pointerRadius;
            
            // After 150 ms the sector selection is dropped; the highlight disappears the next time
            // the canvas paints, since nothing here invalidates it.
            await System.Threading.Tasks.Task.Delay(150);

            _selectedAngle = -1;
        }
    }
    
}
