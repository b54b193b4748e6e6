/*
 * Grid that holds one CanvasView with its scroll bars overlaid, and turns gestures into calls on
 * the canvas. Pinch updates drive the view's ScaleStart, ScaleRun and ScaleStop sequence, and a
 * TouchEffect forwards presses, moves, releases, taps and long presses. Invalidate refreshes the
 * scroll bars from the view's ratios and translation before redrawing, so the bars and the drawing
 * stay in step after every zoom or pan.
 */
using Selmerel.Core;
using Selmerel.UI.Forms;
using Xamarin.Forms;

namespace JaldaLin
{
    //[單一容器canvas+vbar+hbar]
    public class CanvasGrid : Grid
    {
        private readonly CanvasView _view;
        private readonly CanvasScrollers _scrollers;

        public bool EditBackground { get; set; }
        
        public CanvasGrid(CanvasView view)
        {
            // Clipping keeps the zoomed canvas from drawing outside the grid.
            IsClippedToBounds = true;
            BackgroundColor = Colors.Black;
            _view = view;
            // The view is added before CanvasScrollers, so the bars, added later, sit above it.
            Children.Add(_view);
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += PinchUpdatedHandler;
            GestureRecognizers.Add(pinchGesture);
            var effect = new TouchEffect(true);
            effect.TouchAction += TouchActionHandler;
            effect.Tapped += TappedHandler;
            effect.LongPress += LongPressHandler;
            Effects.Add(effect);
            // Creates the bars as children of this grid.
            _scrollers = new CanvasScrollers(this);
        }

        private void PinchUpdatedHandler(object sender, PinchGestureUpdatedEventArgs e)
        {
            switch (e.Status)
            {
                case GestureStatus.Started:
                    _view.ScaleStart();
                    break;
                case GestureStatus.Running:
                    // ScaleRun depends on the ScaleStart made at Started and adds to the current
                    // scale on every Running update.
                    _view.ScaleRun(e.ScaleOrigin, e.Scale);
                    Invalidate();
                    break;
                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    _view.ScaleStop();
                    break;
            }
        }

        private void TouchActionHandler(object sender, TouchActionEventArgs args)
        {
            // Touches are ignored while a pinch is in progress, so single-finger handling does not
            // compete with the zoom.
            if (_view.IsScaling)
                return;
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    _view.HandlePressed(args.Location);
                    break;
                case TouchActionType.Moved:
                    _view.HandleMoved(args);
                    Invalidate();
                    break;
                case TouchActionType.Released:
                case TouchActionType.Cancelled:
                    _view.HandleReleased();
                    // Posted to the main thread: clears any scaling state left over from a pinch,
                    // then redraws after the release.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        _view.ScaleStop();
                        Invalidate();
                    });
                    break;
            }
        }

        private void TappedHandler(Point point)
        {
            _view.HandleTapped(point);
        }

        private void LongPressHandler(Point point)
        {
            _view.HandleLongPress(point);
        }

        public void Invalidate()
        {
            UpdateScrollBars(
                _view.CanvasSize.Width,
                _view.CanvasSize.Height);
            _view.InvalidateSurface();
        }

        private void UpdateScrollBars(double width, double height)
        {
            _scrollers.Update(width, height, _view.RatioX, _view.RatioY, _view.CanvasTranslation);
        }

        /// <summary>
        /// A single 10% step around the display centre: 1.1 zooms in and 0.9 zooms out. For
        /// example, scale 2 becomes 2.2, kept within the view's Min and Max.
        /// </summary>
        public void ChangeScale(bool increase)
        {
            _view.ScaleStart();
            _view.ScaleRun(new Point(0.5, 0.5), increase ? 1.1 : 0.9);
            _view.ScaleStop();
            Invalidate();
        }

        private void DecreaseScale(object a, System.EventArgs b) => ChangeScale(false);
        private void IncreaseScale(object a, System.EventArgs b) => ChangeScale(true);
    }
}
