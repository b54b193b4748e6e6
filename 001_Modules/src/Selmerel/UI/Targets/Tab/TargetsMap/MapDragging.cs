/*
 * Turns raw touch events into a long-press-then-drag gesture for sidebar items on a MapView. A
 * press starts a one-shot 500 ms timer and records the press point; moving more than 10 units on
 * either axis before it fires cancels it. When it fires, the main thread looks up the sidebar item
 * at the press point and raises UnUseTarget for an item in use, or BeginDragging otherwise. Moves
 * with no timer pending raise Dragging, and release or exit raises EndDragging; both carry whether
 * the point lies over a CanvasGrid.
 */
using System;
using Xamarin.Forms;

namespace JaldaLin
{
    public class MapDragging
    {
        const string TAG = nameof(MapDragging);
        readonly MapView _view;

        System.Threading.Timer _timer;
        Point _longPressPoint;

        public event Action<ITarget, double, double> BeginDragging;
        public event Action<double, double, bool> Dragging;
        public event Action<bool> EndDragging;
        public event Action<ITarget> UnUseTarget;

        public MapDragging(MapView view)
        {
            Logger.Info(TAG, "");
            _view = view;
        }

        MapSideBarItemViewModel GetSideBarItemViewModelAtPoint(double x, double y)
        {
            var point = new Point(x, y);
            var itemView = _view.FindViewUnderPoint<MapSideBarItemView>(point);
            if (itemView == null)
            {
                return null;
            }

            var itemViewModel = itemView.BindingContext as MapSideBarItemViewModel;
            if (itemViewModel == null)
            {
                System.Diagnostics.Debugger.Break();
            }

            return itemViewModel;
        }

        public bool CanTouch(double x, double y)
        {
            var point = new Point(x, y);
            var result = GetSideBarItemViewModelAtPoint(x, y) != null;

            Logger.Info(TAG, $"point:{point}, result:{result}");
            return result;
        }

        public void GlobalTouchHandler(TouchActionType type, double x, double y)
        {
            Logger.Info(TAG, $"type:{type}, x:{x}, y:{y}");

            var dragTestResult = DragTest(x, y);
            // Exited is handled as Released, so leaving the view also clears any pending timer and
            // ends the drag.
            if (type == TouchActionType.Exited)
            {
                type = TouchActionType.Released;
            }

            if (type == TouchActionType.Pressed)
            {
                // A second Pressed while a timer is pending keeps the first press point.
                if (_timer == null)
                {
                    _timer = new System.Threading.Timer(TimerLongPressHandler, null, 500, -1);
                    _longPressPoint = new Point(x, y);
                }
            }
            else if (type == TouchActionType.Moved)
            {
                if (_timer != null)
                {
                    // Press at (100,100): a move to (111,100) exceeds the 10-unit threshold and
                    // cancels, while (105,108) keeps waiting.
                    if (Math.Abs(x - _longPressPoint.X) > 10 || Math.Abs(y - _longPressPoint.Y) > 10)
                    {
                        DestroyTimer();
                    }
                }
                else
                {
                    Dragging?.Invoke(x, y, dragTestResult);
                }
            }
            else if (type == TouchActionType.Released)
            {
                DestroyTimer();
                EndDragging?.Invoke(dragTestResult);
            }
        }

        void DestroyTimer()
        {
            // Change(-1,-1) stops further firings before the timer is disposed; with no timer both
            // calls are skipped.
            _timer?.Change(-1, -1);
            _timer?.Dispose();
            _timer = null;
            _longPressPoint = Point.Zero;
        }

        void TimerLongPressHandler(object state)
        {
            // The callback runs off the main thread, so the hit test and the events are marshalled
            // to it.
            SelmerelMainThread.BeginInvokeOnMainThread(() =>
            {
                var model = GetSideBarItemViewModelAtPoint(_longPressPoint.X, _longPressPoint.Y);
                if (model == null)
                {
                    DestroyTimer();
                    return;
                }

                if (model.IsUsed)
                {
                    UnUseTarget?.Invoke(model.Target);
                }
                else
                {
                    BeginDragging?.Invoke(model.Target, _longPressPoint.X, _longPressPoint.Y);
                }

                // Clearing the timer here makes later Moved events raise Dragging.
                DestroyTimer();
            });
        }

        bool DragTest(double x, double y)
        {
            var point = new Point(x, y);
            var result = _view.FindViewUnderPoint<CanvasGrid>(point) != null;
            Logger.Info(TAG, $"x:{x}, y:{y}, result:{result}");

            return result;
        }
    }
}
