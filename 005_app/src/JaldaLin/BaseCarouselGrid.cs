/*
 * Implements an endless horizontal carousel that reuses three page views (previous, current and
 * next) stacked in an inner grid, which it slides with touch gestures. Touch events from a
 * TouchEffect go through TouchActionHandler, which resets gesture state on press, adds up movement
 * and chooses between drag, swipe, tap and long-press arrange handling. On release, the sign and
 * size of the inner grid's offset pick a target page. ScrollToPage animates to that page and, if
 * the page changed, rotates the three views, wraps CurrentPageIndex and re-renders only the newly
 * exposed neighbour. Subclasses supply the page count and data and hook into the virtual touch
 * callbacks.
 */
using System;
using System.Threading.Tasks;
using JaldaLin.Effects;
using Xamarin.Forms;

namespace JaldaLin
{
	/// <summary>
	/// Exactly three TPageView instances are created once and recycled. LastPageIndex is the
	/// highest valid index, so a value of 0 means a single page and turns off swiping and dragging.
	/// </summary>
	public abstract class BaseCarouselGrid<TPageData, TPageView>
		: Grid, ISizeAllocatedMixinClient where TPageView : BaseCarouselPage<TPageData>, new()
	{
		protected enum ScrollTo { Current, Next, Prev }

		/// <summary>
		/// After each completed scroll the views are swapped between these fields, so each field
		/// names a role rather than a fixed view instance.
		/// </summary>
		protected TPageView _prevPage;
		protected TPageView _currentPage;
		protected TPageView _nextPage;

		long _arrangeTouchId;
		protected Grid _mainLayout;

		private double _minMoveDeltaX = 20;
		/// <summary>
		/// A release counts as a tap only if both accumulated deltas stay under _tapDistance and
		/// fewer than _maxTapTouchEventsCount move events arrived.
		/// </summary>
		private int _tapDistance = 15;
		private int _maxTapTouchEventsCount = 15;

		protected bool _isArranging;

		/// <summary>
		/// Delays are in milliseconds. TrySwipe checks for a swipe after CheckSwipeTickCount, and
		/// TryTouchDown reports a touch-down after TryTouchDownTickCount only if no swipe was
		/// found; dragging also waits TryTouchDownTickCount.
		/// </summary>
		private int CheckSwipeTickCount = 80;
		private int TryTouchDownTickCount = 100;

		bool _initialized;

		public abstract int LastPageIndex { get; }
		protected abstract TPageData GetPageData(int pageIndex);

		protected virtual int CurrentPageIndex { get; set; }
		
		/// <summary>
		/// Minimum offset needed to change page, one twentieth of the width; for example, a width
		/// of 400 gives 20.
		/// </summary>
		protected double _minMoveToScrollPageDeltaX => Width / 20;
		protected double _moveDeltaX;
		private double _moveDeltaY;

		protected bool _moveEnabled;
		private int _moveCounter;

		protected string CarouselGridAnimation = "CarouselGridAnimation";
		protected string EndArrangeAnimation = "EndArrangeAnimation";
		protected string StartArrangeAnimation = "StartArrangeAnimation";

		protected int _gestureTickCount => Environment.TickCount - _startTickCount;
		private int _startTickCount;
		protected TouchActionEventArgs _touch;

		protected bool _isSwipe;
		
		public bool ArrangeMode { get; set; }

		protected bool _scrollToPageProcess;
		/// <summary>
		/// _touchCounter counts every press, and _lastTouchIndex keeps the press that started the
		/// current gesture. A press during a scroll animation has a higher count and is ignored,
		/// and so are its later events while the animation runs.
		/// </summary>
		protected int _touchCounter;
		int _lastTouchIndex;
		private readonly SizeAllocatedMixin _sizer;

		public BaseCarouselGrid()
		{
			_sizer = new SizeAllocatedMixin(this, 20);

			IsClippedToBounds = true;

			var touchEffect = new TouchEffect(true);
			touchEffect.TouchAction += TouchActionHandler;
			touchEffect.LongPress += LongPressHandler;

			_prevPage = new TPageView();
			_currentPage = new TPageView();
			_nextPage = new TPageView();

			InitPage(_prevPage);
			InitPage(_currentPage);
			InitPage(_nextPage);

			// Neighbours start one screen width to either side; UpdateTranslations later moves
			// them by the grid's actual Width.
			_prevPage.TranslationX = -SelmerelSizes.ScreenWidth;
			_nextPage.TranslationX = SelmerelSizes.ScreenWidth;

			// All three pages share one cell and are told apart only by TranslationX. The inner
			// grid is not clipped, so neighbours can slide in, while the outer grid clips them.
			_mainLayout = new Grid()
			{
				IsClippedToBounds = false,

				Children =
				{
					_prevPage,
					_currentPage,
					_nextPage,
				},
			};

			Effects.Add(touchEffect);
			Children.Add(_mainLayout);

			BackgroundColor = Color.Transparent;
		}

		public virtual void InitPage(TPageView page)
		{
		}

		/// <summary>
		/// In arrange mode a long press binds handling to the id of the latest touch, and events
		/// with other ids are dropped while _isArranging is set.
		/// </summary>
		protected virtual void LongPressHandler(Point point)
		{
			if (!ArrangeMode)
				return;

			_isArranging = true;

			_arrangeTouchId = _touch.Id;
		}

		private void TouchActionHandler(object sender, TouchActionEventArgs args)
		{
			// Stored before filtering so that the delayed TrySwipe and LongPressHandler read the
			// latest event of the gesture.
			_touch = args;

			if (args.Type == TouchActionType.Pressed)
				_touchCounter++;

			// Events are dropped when a scroll animation runs and this is a newer press, when
			// arranging with a different touch id, when a swipe was already detected (except for a
			// new press), or while the end-arrange animation runs.
			if ((this.AnimationIsRunning(CarouselGridAnimation) && _touchCounter > _lastTouchIndex)
				|| (_isArranging && _arrangeTouchId != args.Id)
				|| (_isSwipe && args.Type != TouchActionType.Pressed)
				|| this.AnimationIsRunning(EndArrangeAnimation))
			{
				return;
			}

			switch (args.Type)
			{
				case TouchActionType.Pressed:

					_lastTouchIndex = _touchCounter;

					_isSwipe = false;
					_moveDeltaX = 0;
					_moveDeltaY = 0;
					_moveCounter = 0;
					_scrollToPageProcess = false;
					_startTickCount = Environment.TickCount;

					// A subclass can stop dragging for this gesture by returning false.
					_moveEnabled = TouchBegin(args);

					// Both are async void calls that return at once and run their checks after
					// their delays.
					TrySwipe();
					TryTouchDown(args);
					break;

				case TouchActionType.Moved:

					_moveCounter++;

					_moveDeltaX += args.Delta.X;
					_moveDeltaY += args.Delta.Y;

					// After the fourth move, dragging stays enabled only if horizontal travel
					// beats 1.5 times the vertical. For example, dx 30 and dy 15 give 22.5 < 30,
					// so it stays on, while dy 25 gives 37.5 and turns it off.
					if (_moveCounter == 4)
					{
						_moveEnabled = _moveEnabled && Math.Abs(_moveDeltaY) * 1.5 < Math.Abs(_moveDeltaX);
					}

					MoveHandler(args);

					break;
				case TouchActionType.Cancelled:
				case TouchActionType.Released:
					{
						// Runs before the tap test; after a tap the offset is usually 0, and
						// MovePages then does nothing.
						TouchEnded();

						var isTap = Math.Abs(_moveDeltaX) < _tapDistance
								&& Math.Abs(_moveDeltaY) < _tapDistance
								&& _moveCounter < _maxTapTouchEventsCount;

						TouchUpHandler(args, isTap);

						if (isTap)
							TapHandler(args);
					}
					break;
			}
		}

		protected virtual bool TouchBegin(TouchActionEventArgs args)
		{
			return true;
		}

		/// <summary>
		/// Raises a touch-down for the press event captured at call time, unless the gesture became
		/// a swipe during the delay.
		/// </summary>
		protected virtual async void TryTouchDown(TouchActionEventArgs args)
		{
			await Task.Delay(TryTouchDownTickCount);

			if (_isSwipe)
				return;

			TouchDownHandler(args);
		}

		/// <summary>
		/// After the delay, this reads the latest stored event and marks a swipe when its distance
		/// from the start exceeds the page threshold and its horizontal offset exceeds its vertical
		/// one. The set _isSwipe then blocks later non-press events of the gesture.
		/// </summary>
		protected async void TrySwipe()
		{
            if (LastPageIndex == 0 || _isArranging)
			{
				return;
			}

			await Task.Delay(CheckSwipeTickCount);

			var moveToDistance = _touch.StartPoint.Distance(_touch.Location);
			_isSwipe = moveToDistance > _minMoveToScrollPageDeltaX
						&& Math.Abs(_touch.Offset.X) > Math.Abs(_touch.Offset.Y);

			if (_isSwipe)
				SwipeHandler(_touch);
		}

		protected virtual void SwipeHandler(TouchActionEventArgs args)
		{
			// The accumulated delta is negated, so positive travel leads MovePages to the next
			// page and negative travel to the previous one.
			MovePages(-_moveDeltaX);
		}

		protected bool IsLatched(TouchActionEventArgs args)
		{
			return false;
		}

		protected virtual void MoveHandler(TouchActionEventArgs args)
		{
			// Dragging needs at least four moves, _minMoveDeltaX of horizontal travel,
			// TryTouchDownTickCount ms since the press, dragging still enabled, no arranging, and
			// more than one page.
			if (_isArranging || Math.Abs(_moveDeltaX) < _minMoveDeltaX || _moveCounter < 4 || !_moveEnabled ||
			    _gestureTickCount <
			    TryTouchDownTickCount
			    || LastPageIndex == 0)
				return;

			// The grid moves opposite to the event delta; the sign of its TranslationX later
			// chooses the page in TouchEnded.
			_mainLayout.TranslationX -= args.Delta.X;
		}

		protected virtual void TouchEnded()
		{
            if (LastPageIndex == 0)
			{
				return;
			}

			MovePages(_mainLayout.TranslationX);
		}

		/// <summary>
		/// Small non-zero offsets snap back; otherwise a negative offset goes to the next page and
		/// a positive one to the previous page, and exactly 0 does nothing. With width 400, -15
		/// snaps back and -60 goes next.
		/// </summary>
		private void MovePages(double deltaX)
		{
			if (Math.Abs(deltaX) < _minMoveToScrollPageDeltaX && deltaX != 0)
			{
				ScrollToPage(_currentPage, ScrollTo.Current);
				return;
			}

			if (deltaX < 0)
				ScrollToPage(_nextPage, ScrollTo.Next);

			if (deltaX > 0)
				ScrollToPage(_prevPage, ScrollTo.Prev);
		}

		protected virtual void ScrollToPage(BaseCarouselPage<TPageData> page, ScrollTo scrollToPage,
			Action finished = null, bool fromPageCreation = false)
		{
			// Animates the grid to the negative of the target's offset, so the target ends
			// centred; for Width 400 the next page brings the grid to -400. The animation takes
			// 400 ms in 16 ms steps.
			new Animation(
				(f =>
				{
					_mainLayout.TranslationX = f;
				}),
				_mainLayout.TranslationX, -page.TranslationX, null, null).Commit(this,
				CarouselGridAnimation,
				16, 400, Easing.CubicOut,
				(d, b) =>
				{
					// A snap back leaves roles, index, _scrollToPageProcess and the finished
					// callback untouched.
					if (scrollToPage == ScrollTo.Current)
						return;

					var prev = _prevPage;
					var current = _currentPage;
					var next = _nextPage;

					switch (scrollToPage)
					{
						case ScrollTo.Next:
							// The old previous view, now off screen, becomes the new next page, so
							// only that one view needs new data.
							_prevPage = current;
							_currentPage = next;
							_nextPage = prev;

							CurrentPageIndex++;

							// Wrapping makes the carousel endless; with LastPageIndex 4, moving
							// past 4 gives 0.
							if (CurrentPageIndex > LastPageIndex)
							{
								CurrentPageIndex = 0;
							}

							var nextData = GetPageData(NextPageIndex);
							_nextPage.RenderData(nextData, NextPageIndex);

							break;
						case ScrollTo.Prev:

							_prevPage = next;
							_currentPage = prev;
							_nextPage = current;

							CurrentPageIndex--;

							if (CurrentPageIndex < 0)
							{
								CurrentPageIndex = LastPageIndex;
							}

							var prevData = GetPageData(PrevPageIndex);
							_prevPage.RenderData(prevData, PrevPageIndex);

							break;
					}

					// Re-centres the current view and resets the grid offset to 0, so the next
					// drag starts from a neutral position.
					UpdateTranslations();

					_scrollToPageProcess = false;
					finished?.Invoke();
				});
		}

		protected int NextPageIndex
		{
			get
			{
				// Wraps past the end to 0; with one page, both neighbours use index 0.
				var result = CurrentPageIndex + 1;
				if (result > LastPageIndex)
				{
					result = 0;
				}

				return result;
			}
		}

		protected int PrevPageIndex
		{
			get
			{
				var result = CurrentPageIndex - 1;
				if (result < 0)
				{
					result = LastPageIndex;
				}

				return result;
			}
		}

		private async void UpdateTranslations()
		{
			_prevPage.IsVisible = false;
			_nextPage.IsVisible = false;

			_prevPage.TranslationX = -Width;
			_currentPage.TranslationX = 0;
			_nextPage.TranslationX = Width;
			_mainLayout.TranslationX = 0;

			_prevPage.IsVisible = true;
			_nextPage.IsVisible = true;
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			_sizer.OnSizeAllocated();
		}

		protected virtual void RefreshPages(bool isArrangeProcess = false)
		{
			// Renders all three views from the current index, and only the current page gets the
			// arrange flag.
			var current = GetPageData(CurrentPageIndex);
			var next = GetPageData(NextPageIndex);
			var prev = GetPageData(PrevPageIndex);

			_currentPage.RenderData(current, CurrentPageIndex, isArrangeProcess);
			_nextPage.RenderData(next, NextPageIndex);
			_prevPage.RenderData(prev, PrevPageIndex);
		}

		protected virtual void UpdatePagePositions()
		{
			UpdateTranslations();
			RefreshPages();

			// The first call makes the grid opaque and sets _initialized, after which size
			// notifications no longer reposition the pages.
			if (!_initialized)
			{
				Opacity = 1;
			}

			_initialized = true;
		}

		protected virtual void TapHandler(TouchActionEventArgs args)
		{
		}

		protected virtual void TouchUpHandler(TouchActionEventArgs args, bool isTap)
		{
		}

		protected virtual void TouchDownHandler(TouchActionEventArgs args)
		{
		}

		double ISizeAllocatedMixinClient.Height => Height;

		void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height)
		{
			// Lays out the pages only on the first size notification from the mixin, once Width is
			// known for the translations.
			if (_initialized)
			{
				return;
			}

			UpdatePagePositions();
		}

		protected virtual void OnPageAutomaticallyAddedAfterArrangingTiles()
		{
		}
	}
}
