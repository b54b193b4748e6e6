/*
 * Draws one layer as a SkiaSharp bar inside a translucent black frame and lets the user drag the
 * bar's start or its length. Layer Start and Length are bytes from 0 to 255 that scale to a
 * horizontal offset and a width within the frame's current width. Drags map back to whole
 * percents, then to bytes, and each change is reported to the LayerElement. Colour, effect and
 * brightness changes only repaint the canvas, and a size allocation recomputes offset and width
 * because both scale with the frame.
 */
using System;
using Selmerel.Core;
using Xamarin.Forms;
using SkiaSharp;

using SkiaSharp.Views.Forms;

namespace JaldaLin
{
    public class LayerBarView : BaseLayerBarView, ISizeAllocatedMixinClient
    {
        /// <summary>
        /// Which edge the current drag edits; it is chosen on Pressed and kept until the next
        /// press.
        /// </summary>
        LayerTouchType _touchType;
        Frame _container;
        SKCanvasView _skiaView;
        /// <summary>
        /// Last applied values as whole percents; the change methods compare against them, so a
        /// drag that stays within the same percent writes nothing.
        /// </summary>
        int _startPercent;
        int _lengthPercent;

        double _fullWidth
        {
            get
            {
                return _container.Width;
            }
        }
        /// <summary>
        /// One percent of the full width: the smallest width a length drag can leave.
        /// </summary>
        double _minViewLenghtWidth
        {
            get
            {
                return _fullWidth / 100d;
            }
        }

        private ILayer Layer
        {
            get
            {
                return _layerElement?.Layer;
            }
        }

        /// <summary>
        /// Total absolute horizontal movement since the last press, used to ignore small moves.
        /// </summary>
        double _moveDeltaX;

        /// <summary>
        /// Serves as the view's padding, so the accent background shows as a border, and as the
        /// margin UpdateStart keeps from the right edge.
        /// </summary>
        double _borderWidth = 2;

        double minMoveDeltaX = 20;
        readonly SizeAllocatedMixin _sizer;

        public LayerBarView(LayerElement layerElement = null) : base(layerElement)
        {
            _sizer = new SizeAllocatedMixin(this, 20);
            BackgroundColor = SelmerelColors.AccentColor;
            HeightRequest = SelmerelSizes.StandardHeight;
            Padding = _borderWidth;

            // InputTransparent on the canvas and on the frame lets touches reach this view, where
            // the TouchEffect is attached.
            _skiaView = new SKCanvasView
            {
                BackgroundColor = Colors.Gray,
                InputTransparent = true,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Start,
            };
            _skiaView.PaintSurface += PaintSurfaceHandler;
            _container = new Frame
            {
                HasShadow = false,
                Padding = 0,
                CornerRadius = 0,
                IsClippedToBounds = true,
                BackgroundColor = Colors.Black.MultiplyAlpha(0.6),
                InputTransparent = true,
                Content = _skiaView
            };
            TouchEffect tE = new TouchEffect(false)
            {
                LockParentScroll = true,
                TapDistance = 10
            };
            tE.TouchAction += TouchActionHandler;
            // The click lambda captures this variable, so every click passes the same variable by
            // ref to Throttling.Run.
            var cts = new System.Threading.CancellationTokenSource();
            tE.Clicked += () =>
            {
                Throttling.Run(300, ref cts, TouchEffectClickedHandler);
            };
            Effects.Add(tE);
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
        /// Example: Start 128 gives 128/255 ≈ 0.502, so the bar moves to about half the width and
        /// _startPercent becomes 50; Start 255 would reach the full width and is clamped to full
        /// width minus the border.
        /// </summary>
        protected override void UpdateStart()
        {
            float startPercent = Layer.Start / 255f;
            double translationX = _fullWidth * startPercent;
            translationX = Math.Min(translationX, _fullWidth - _borderWidth);
            _startPercent = (int)(startPercent * 100);
            _skiaView.TranslationX = translationX;
        }

        protected override void UpdateLength()
        {
            // Length 255 makes the bar as wide as the frame; 51 gives 0.2, one fifth of the width,
            // and _lengthPercent 20.
            float lengthPercent = Layer.Length / 255f;
            _skiaView.WidthRequest = _fullWidth * lengthPercent;
            _lengthPercent = (int)(lengthPercent * 100);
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

        protected virtual void PaintSurfaceHandler(object sender, SKPaintSurfaceEventArgs e)
        {
            e.Surface.Canvas.Clear();
            SkiaLayerBarHelper.DrawLayerBar(e.Info.Rect, e.Surface.Canvas, Layer, Layer.Brightness, Layer.Fx, false, false);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            _sizer.OnSizeAllocated();
        }

        void TouchActionHandler(object sender, TouchActionEventArgs touchArgs)
        {
            if (!IsTouchEnabled)
            {
                return;
            }
            if (touchArgs.Type == TouchActionType.Pressed)
            {
                _moveDeltaX = 0;
                _touchType = LayerTouchType.None;
                // Picks the nearer edge: with the bar at 100 and 50 wide, a press at 140 is 40
                // from the start and 10 from the end, so it edits the length; ties also go to
                // length.
                double diffStart = Math.Abs(_skiaView.TranslationX - touchArgs.Location.X);
                double diffLenght = Math.Abs(_skiaView.TranslationX + _skiaView.WidthRequest - touchArgs.Location.X);
                if (diffStart < diffLenght)
                {
                    _touchType = LayerTouchType.StartEdit;
                }
                else
                {
                    _touchType = LayerTouchType.LengthEdit;
                }
            }
            if (touchArgs.Type == TouchActionType.Moved)
            {
                // Moves that add up to less than 20 units since the press are dropped, so a tap or
                // slight jitter doesn't edit the layer.
                _moveDeltaX += Math.Abs(touchArgs.Delta.X);
                if (_moveDeltaX < minMoveDeltaX)
                {
                    return;
                }
                if (_touchType == LayerTouchType.StartEdit)
                {
                    // Keeps the whole bar inside the frame: the left edge stays at 0 or more, and
                    // the right edge stays within the full width.
                    double newX = _skiaView.TranslationX - touchArgs.Delta.X;
                    newX = Math.Max(newX, 0);
                    newX = Math.Min(newX, _fullWidth - _skiaView.WidthRequest);
                    // If the element refuses the change, this move is dropped and the bar stays
                    // where it is.
                    if (!_layerElement.OnStartLayerChange())
                    {
                        return;
                    }
                    _skiaView.TranslationX = newX;
                    int newStart = (int)(_skiaView.TranslationX / _fullWidth * 100d);
                    OnStartChanged(newStart);
                }
                else if (_touchType == LayerTouchType.LengthEdit)
                {
                    double newLength = _skiaView.WidthRequest - touchArgs.Delta.X;
                    // The width stays between one percent of the frame and the space left to the
                    // right of the bar's start.
                    newLength = Math.Max(_minViewLenghtWidth, newLength);
                    newLength = Math.Min(_fullWidth - _skiaView.TranslationX, newLength);
                    if (!_layerElement.OnStartLayerChange())
                    {
                        return;
                    }
                    _skiaView.WidthRequest = newLength;
                    int newLengthPercent = (int)(_skiaView.WidthRequest / _fullWidth * 100d);
                    OnLengthChanged(newLengthPercent);
                }
            }
        }

        public void OnStartChanged(int startPercent)
        {
            if (startPercent == _startPercent)
            {
                return;
            }
            _startPercent = startPercent;
            if (Layer != null)
            {
                // Percent back to byte, truncated: 50 gives 127.5 and is stored as 127, while 100
                // gives 255.
                Layer.Start = (byte)(startPercent / 100f * 255f);
            }
            _layerElement.OnLayerChanged(this, LayerParam.Start);
        }

        void OnLengthChanged(int lengthPercent)
        {
            if (lengthPercent == _lengthPercent)
            {
                return;
            }
            _lengthPercent = lengthPercent;
            if (Layer != null)
            {
                Layer.Length = (byte)(lengthPercent / 100f * 255f);
            }
            _layerElement.OnLayerChanged(this, LayerParam.Length);
        }

        void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height)
        {
            if (Layer == null)
            {
                return;
            }
            UpdateStart();
            UpdateLength();
        }

        double ISizeAllocatedMixinClient.Height
        {
            get
            {
                return Height;
            }
        }
    }
}
