/*
 * Turns Android touch events on the attached view into TouchActionEventArgs for the shared
 * TouchEffect. OnTouch builds each pointer position in screen pixels; FireEvent makes it relative
 * to the view, converts it with _fromPixels, and also reports the offset from the gesture start
 * and from the last reported point. The nested Listener forwards the view's touch callbacks into
 * OnTouch.
 */
using System;
using Android.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;

namespace JaldaLin;

public partial class TouchEffectPlatform : PlatformEffect
{
	/// <summary>
	/// A reusable buffer for GetLocationOnScreen, so each event avoids a new array.
	/// </summary>
	private readonly int[] twoIntArray = new int[2];
	private Listener _listener;
	private View? _view;
	private TouchEffect? _effect;
	private Element? _formsElement;
	private Func<double, double>? _fromPixels;
	private Point _startPoint;
	private Point _lastPoint;

	protected override void OnDetached()
	{
		_view.SetOnTouchListener(null);
	}

	private void OnTouch(View sender, MotionEvent motionEvent)
	{
		var index = motionEvent.ActionIndex;
		var pointerId = motionEvent.GetPointerId(index);
		sender.GetLocationOnScreen(twoIntArray);
		// Screen position is the view's screen origin plus the event's view-local coordinates.
		var pointerLocation = new Point(twoIntArray[0] + motionEvent.GetX(index), twoIntArray[1] + motionEvent.GetY(index));

		switch (motionEvent.ActionMasked)
		{
			case MotionEventActions.Down:
				// Only the first pointer's Down sets the start point; pointer-down and pointer-up
				// actions of extra fingers fall outside the switch and are ignored.
				_startPoint = pointerLocation;
				FireEvent(pointerId, TouchActionType.Pressed, pointerLocation);
				break;
			case MotionEventActions.Move:
				FireEvent(pointerId, TouchActionType.Moved, pointerLocation);
				break;
			case MotionEventActions.Up:
				FireEvent(pointerId, TouchActionType.Released, pointerLocation);
				break;
			case MotionEventActions.Cancel:
				FireEvent(pointerId, TouchActionType.Cancelled, pointerLocation);
				break;
		}
	}

	private void FireEvent(int id, TouchActionType actionType, Point pointerLocation)
	{
		// The view's screen origin is read again and subtracted, giving view-relative pixels.
		_view.GetLocationOnScreen(twoIntArray);
		var containerLocation = new Size(twoIntArray[0], twoIntArray[1]);

		var point = pointerLocation - containerLocation;
		var pt = new Point(_fromPixels(point.X), _fromPixels(point.Y));

		var startPoint = _startPoint - containerLocation;
		var startPt = new Point(_fromPixels(startPoint.X), _fromPixels(startPoint.Y));
		// For example, a start at (10,10) and a current point at (4,7) give an initialPoint of
		// (6,3).
		var initialPoint = new Point(startPt.X - pt.X, startPt.Y - pt.Y);

		// _lastPoint holds the previous converted point, so this is the previous position minus
		// the current one.
		var last = new Point(_lastPoint.X - pt.X, _lastPoint.Y - pt.Y);

		if (actionType == TouchActionType.Moved)
		{
			// A move that leaves the point exactly where it was last reported is dropped.
			if (last.X == 0 && last.Y == 0)
				return;
		}

		_effect.OnTouchAction(_formsElement, new TouchActionEventArgs(id, actionType, pt, initialPoint, last));
		_lastPoint = pt;
	}

	private class Listener : Java.Lang.Object, View.IOnTouchListener
	{
		private TouchEffectPlatform _parent;

		public Listener(TouchEffectPlatform parent)
		{
			_parent = parent;
		}

		public bool OnTouch(View sender, MotionEvent e)
		{
			_parent.OnTouch(sender, e);

			// Returning true for Down claims the gesture, so that the Move and Up events which
			// follow are delivered to this listener.
			return e.Action == MotionEventActions.Down;
		}
	}
}
