/*
 * A touch-editable bar for one layer: a Skia canvas inside a clipping container, shifted and sized
 * so its left edge and width show the layer's Start and Length as shares of the container width.
 * Pressing picks whichever edge of the bar is nearer the finger. Dragging past a small threshold
 * then moves the start or changes the length, writes the new byte value to the layer and notifies
 * the layer element. Changes to size, colour, brightness or effect either reposition the canvas or
 * repaint it through LayerBarDrawHelper.
 */
using System;
using System.Threading;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LayerBarView : BaseLayerBarView, ISizeAllocatedMixinClient
    {
        /// <summary>
        /// Gives the size mixin access to this view's height.
        /// </summary>
        double ISizeAllocatedMixinClient.Height => Height;
        /// <summary>
        /// Set on each press to the edge being edited, and read by later move events.
        /// </summary>
        private LayerTouchType _touchType = LayerTouchType.None;
        private ContentView _container;
        private SKCanvasView _skiaView;
        /// <summary>
        /// Used both as the padding around the container and as the margin that keeps the bar's
        /// start off the far right edge.
        /// </summary>
        private double _borderWidth = 2.0;
        /// <summary>
        /// The last start and length percentages reported. OnStartChanged and OnLengthChanged skip
        /// repeats of the same whole percent.
        /// </summary>
        private int _startPercent;
        private int _lengthPercent;
        
        /// <summary>
        /// Sum of horizontal movement since the last press; a drag takes effect only once this
        /// reaches minMoveDeltaX (20).
        /// </summary>
        private double _moveDeltaX = 0;

        private double _fullWidth => _container.Width;

        /// <summary>
        /// The bar can be no narrower than 1% of the container width.
        /// </summary>
        private double _minViewLenghtWidth => _fullWidth / 100f;
        /// <summary>
        /// When true, a press turns the background to HighlightedColor and release or cancel fades
        /// it back to DefaultColor.
        /// </summary>
        private bool isTouchEffectEnabled = false;

        private readonly double minMoveDeltaX = 20;
        private readonly SizeAllocatedMixin _sizer;

        private ILayer Layer => _layerElement?.Layer;

        /// <summary>
        /// The touch effect is attached to this view rather than the canvas or container, which are
        /// both InputTransparent, so all touches reach TouchActionHandler.
        /// </summary>
        public LayerBarView(LayerElement layerElement = null) : base(layerElement)
        {
            DefaultColor = App.Colors.AccentColor;
            HighlightedColor = Color.White;
            BackgroundColor = DefaultColor;
            HeightRequest = App.Sizes.StandardHeight;
            Padding = (Thickness)_borderWidth;

            _sizer = new SizeAllocatedMixin(this, minChangesInterval: 20);

            // HorizontalOptions Start lets TranslationX and WidthRequest alone place the canvas
            // inside the container.
            _skiaView = new SKCanvasView
            {
                BackgroundColor = Color.Gray,
                InputTransparent = true,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Start
            };
            _skiaView.PaintSurface += PaintSurfaceHandler;

            // Clipping keeps the shifted canvas from drawing outside the container.
            _container = new ContentView()
            {
                IsClippedToBounds = true,
                BackgroundColor = Color.Black.MultiplyAlpha(0.6),
                InputTransparent = true,
                Content = _skiaView
            };
            

            var touch = new TouchEffect
            {
                Capture = true,
                LockParentScroll = true,
                TapDistance = 10
            };
            touch.TouchAction += TouchActionHandler;
            
            var cts = new CancellationTokenSource();
            // The token source is captured by the lambda, so any replacement Utils.Throttle writes
            // through the ref carries over to later clicks.
            touch.Clicked +=
                () => { Utils.Throttle(300, ref cts, TouchEffectClickedHandler); };
            
Effects.Add(touch);
            Content = _container;
        }

        private void TouchEffectClickedHandler()
        {
            if (!IsTouchEnabled)
            {
                return;
            }

            Clicked?.Invoke();
        }

        /// <summary>
        /// Start is a byte mapped onto the container width. Start 128 on a width of 300 gives about
        /// 150.6, stored as 50 percent. The shift is capped at the width minus the border, so a
        /// Start near 255 stays visible.
        /// </summary>
        protected override void UpdateStart()
        {
            float layerStartFactor = Layer.Start / 255f;
            double translationX = _fullWidth * layerStartFactor;
            translationX = Math.Min(translationX, _fullWidth - _borderWidth);
            _startPercent = (int)(layerStartFactor * 100);
            _skiaView.TranslationX = translationX;
        }

        /// <summary>
        /// Length 255 fills the whole container width. Only the width is set here; the start is
        /// left to UpdateStart.
        /// </summary>
        protected override void UpdateLength()
        {
            float layerLengthFactor = Layer.Length / 255f;
            _skiaView.WidthRequest = _fullWidth * layerLengthFactor;
            _lengthPercent = (int)(layerLengthFactor * 100);
        }

        protected override void UpdateLayerEffect()
        {
            base.UpdateLayerEffect();
            _skiaView.InvalidateSurface();
        }

        protected override void UpdateColorsFromLayer()
        {
            _skiaView.InvalidateSurface();
        }

        protected override void UpdateBrightness()
        {
            _skiaView.InvalidateSurface();
        }

        /// <summary>
        /// The canvas already sits at the layer's position, so the bar is drawn over the full pixel
        /// rect without geometry. Layer.Brightness is passed as the override, which keeps the
        /// layer's own brightness.
        /// </summary>
        protected virtual void PaintSurfaceHandler(object sender, SKPaintSurfaceEventArgs e)
        {
            e.Surface.Canvas.Clear();
            var canvas = e.Surface.Canvas;

            var rect = e.Info.Rect;

            LayerBarDrawHelper.DrawLayerBar(rect, canvas, Layer, Layer.Brightness, Layer.Fx);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            _sizer.OnSizeAllocated();
        }
        
        /// <summary>
        /// Only Moved events past the threshold change the layer. Pressed chooses the edge and
        /// resets the accumulated movement, while Released and Cancelled only undo the highlight.
        /// </summary>
        private void TouchActionHandler(object sender, TouchActionEventArgs touchArgs)
        {
            if (!IsTouchEnabled)
            {
                return;
            }
            
            if (touchArgs.Type == TouchActionType.Pressed)
            {
                if (isTouchEffectEnabled)
                {
                    BackgroundColor = HighlightedColor;
                }

                _moveDeltaX = 0;
                _touchType = LayerTouchType.None;
                // For a bar shifted 100 and 50 wide, a touch at 140 is 40 from the left edge and
                // 10 from the right edge, so it edits the length.
                double distToLeft = Math.Abs(_skiaView.TranslationX - touchArgs.Location.X);
                double distToRight = Math.Abs(_skiaView.TranslationX + _skiaView.WidthRequest - touchArgs.Location.X);
                
                if (distToLeft < distToRight)
                {
                    _touchType = LayerTouchType.StartEdit;
                }
                else
                {
                    _touchType = LayerTouchType.LengthEdit;
                }
            }

            if (isTouchEffectEnabled)
            {
                if (touchArgs.Type == TouchActionType.Cancelled || touchArgs.Type == TouchActionType.Released)
                {
                    this.ColorTo(BackgroundColor, DefaultColor, color => { BackgroundColor = color; });
                }
            }
            if (touchArgs.Type != TouchActionType.Moved)
            {
                return;
            }
            
            // Movement is summed as absolute values, so any back-and-forth counts toward the
            // threshold. After the threshold is reached, every later move in the same press is
            // applied.
            _moveDeltaX += Math.Abs(touchArgs.Delta.X);
            if (_moveDeltaX < minMoveDeltaX)
            {
                return;
            }
            if (_touchType == LayerTouchType.StartEdit)
            {
                // The new shift is the old one minus Delta.X, clamped so the bar neither starts
                // before 0 nor runs past the container's right edge at its current width.
                double targetTranslationX = _skiaView.TranslationX - touchArgs.Delta.X;
                targetTranslationX = Math.Max(targetTranslationX, 0f);
                targetTranslationX = Math.Min(targetTranslationX, _fullWidth - _skiaView.WidthRequest);
                // The layer element can refuse the change, in which case neither the view nor the
                // layer is updated.
                if (!_layerElement.OnStartLayerChange())
                {
                    return;
                }

                _skiaView.TranslationX = targetTranslationX;
                int start = (int)(_skiaView.TranslationX / _fullWidth * 100);
                OnStartChanged(start);
            }
            else if (_touchType == LayerTouchType.LengthEdit)
            {
                double targetWidthRequest = _skiaView.WidthRequest - touchArgs.Delta.X;
                targetWidthRequest = Math.Max(_minViewLenghtWidth, targetWidthRequest);
                targetWidthRequest = Math.Min(_fullWidth - _skiaView.TranslationX, targetWidthRequest);

                if (!_layerElement.OnStartLayerChange())
                {
                    return;
                }
                            
                _skiaView.WidthRequest = targetWidthRequest;
                int length = (int)(_skiaView.WidthRequest / _fullWidth * 100);
                OnLengthChanged(length);
            }
        }

        /// <summary>
        /// Converts a whole percent to a byte and notifies the layer element even when there is no
        /// layer. For example, 50 percent gives 127.5, truncated to 127.
        /// </summary>
        public void OnStartChanged(int startPercent)
        {
            if (startPercent == _startPercent)
            {
                return;
            }
            _startPercent = startPercent;
            if (Layer != null)
            {
                Layer.Start = (byte) (startPercent / 100f * 255);
            }
            
            _layerElement.OnLayerChanged(this, LayerParam.Start);
        }

        private void OnLengthChanged(int lengthPercent)
        {
            if (lengthPercent == _lengthPercent)
            {
                return;
            }

            _lengthPercent = lengthPercent;
            if (Layer != null)
            {
                Layer.Length = (byte) (lengthPercent / 100f * 255);
            }
            
            _layerElement.OnLayerChanged(this, LayerParam.Length);
        }

        /// <summary>
        /// Start and length both depend on the container width, so both are recomputed whenever the
        /// mixin reports a new size.
        /// </summary>
        void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height)
        {
            if (Layer == null)
            {
                return;
            }

            UpdateStart();
            UpdateLength();
        }
    }
}
