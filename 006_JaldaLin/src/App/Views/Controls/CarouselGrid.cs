/*
 * Base for a horizontally swiping carousel that recycles three page views (previous, current,
 * next) placed side by side inside _mainLayout. TouchActionHandler filters touch events, drags
 * _mainLayout during a horizontal move and calls MovePages on release; a quick swipe found by
 * TrySwipe takes the same route. ScrollToPage animates the layout onto the chosen page. It then
 * rotates the three references, wraps CurrentPageIndex within 0..LastPageIndex and renders data
 * only into the view that moved to the far side. Subclasses supply LastPageIndex and GetPageData
 * and override the touch hooks. The grid stays transparent until the first size allocation
 * positions and renders the pages.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JaldaLin
{
    public abstract class BaseCarouselGrid<TPageData, TPageView> : Grid, ISizeAllocatedMixinClient
        where TPageView : BaseCarouselPage<TPageData>, new()
    {
        protected TPageView _prevPage;
        protected TPageView _currentPage;
        protected TPageView _nextPage;

        /// <summary>
        /// Touch id that started arranging; while arranging, events with other ids are dropped.
        /// </summary>
        private long _arrangeTouchId = 0;
        protected Grid _mainLayout;

        protected bool _isArranging = false;
        private bool _initialized = false;

        protected double _moveDeltaX = 0;
        private double _moveDeltaY = 0;
        protected bool _moveEnabled;
        private int _moveCounter = 0;
        private int _startTickCount = 0;
        protected TouchActionEventArgs _touch;
        protected bool _isSwipe = false;
        protected bool _scrollToPageProcess;
        /// <summary>
        /// Incremented on every press, while _lastTouchIndex keeps the count of the last accepted
        /// press. A new press during a page animation is rejected, but the gesture already under
        /// way keeps getting events.
        /// </summary>
        protected int _touchCounter;
        private int _lastTouchIndex;

        /// <summary>
        /// A page change needs a move of a twentieth of the width, e.g. 20 for a 400-wide grid.
        /// </summary>
        protected double _minMoveToScrollPageDeltaX => Width / 20;
        /// <summary>
        /// Milliseconds since the current press was accepted.
        /// </summary>
        protected int _gestureTickCount => Environment.TickCount - _startTickCount;
        
        private readonly double _minMoveDeltaX = 20;
        private readonly int _tapDistance = 15;
        private readonly int _maxTapTouchEventsCount = 15;

        /// <summary>
        /// Delays in milliseconds: the swipe check runs after 80 and the touch-down hook after 100,
        /// which MoveHandler also waits out before dragging.
        /// </summary>
        private int CheckSwipeTickCount = 80;
        private int TryTouchDownTickCount = 100;

        protected string CarouselGridAnimation = nameof(CarouselGridAnimation);
        protected string EndArrangeAnimation = nameof(EndArrangeAnimation);
        protected string StartArrangeAnimation = nameof(StartArrangeAnimation);
        private readonly SizeAllocatedMixin _sizer;

        public abstract int LastPageIndex { get; }
        protected abstract TPageData GetPageData(int pageIndex);

        protected virtual int CurrentPageIndex { get; set; }

        public BaseCarouselGrid()
        {
            _sizer = new SizeAllocatedMixin(this, 20);
            IsClippedToBounds = true;

            var touchEffect = new TouchEffect
            {
                IsLongPressable = true
            };
            touchEffect.TouchAction += TouchActionHandler;
            touchEffect.LongPress += LongPressHandler;

            _prevPage = new TPageView();
            _currentPage = new TPageView();
            _nextPage = new TPageView();
            
            InitPage(_prevPage);
            InitPage(_currentPage);
            InitPage(_nextPage);

            // Initial offsets use the screen width; UpdateTranslations later uses the grid's own
            // Width.
            _prevPage.TranslationX = -App.Sizes.ScreenWidth;
            _nextPage.TranslationX = App.Sizes.ScreenWidth;

            _mainLayout = new Grid { IsClippedToBounds = false };
            _mainLayout.Children.Add(_prevPage);
            _mainLayout.Children.Add(_currentPage);
            _mainLayout.Children.Add(_nextPage);
            
            Effects.Add(touchEffect);
            
            Children.Add(_mainLayout);

            // Stays invisible until UpdatePagePositions runs after the first size allocation.
            Opacity = 0;
        }

        public virtual void InitPage(TPageView page)
        {
        }

        public bool ArrangeMode { get; set; }

        protected virtual void LongPressHandler(object sender, LongPressEventArgs e)
        {
            if (!ArrangeMode)
                return;
            
            _isArranging = true;
            // Takes the id of the last touch seen, so the long-pressing finger becomes the only
            // one followed.
            _arrangeTouchId = _touch.Id;
        }

        protected enum ScrollTo
        {
            Current,
            Next,
            Prev
        }

        private void TouchActionHandler(object sender, TouchActionEventArgs args)
        {
            _touch = args;

            if (args.Type == TouchActionType.Pressed)
            {
                _touchCounter++;
            }

            // Drops the event in four cases: a newer press during a page animation, another finger
            // while arranging, any non-press once a swipe was handled (so that release never
            // reaches TouchEnded), or while the end-of-arrange animation runs.
            if ((this.AnimationIsRunning(CarouselGridAnimation) && _touchCounter > _lastTouchIndex) ||
                (_isArranging && _arrangeTouchId != args.Id) ||
                (_isSwipe && args.Type != TouchActionType.Pressed) ||
                this.AnimationIsRunning(EndArrangeAnimation))
                return;
            
            switch (args.Type)
            {
                // A press resets all gesture state and the timer; TrySwipe and TryTouchDown then
                // continue asynchronously after their delays.
                case TouchActionType.Pressed:
                    _lastTouchIndex = _touchCounter;
                    _isSwipe = false;
                    _moveDeltaX = 0;
                    _moveDeltaY = 0;
                    _moveCounter = 0;
                    _scrollToPageProcess = false;
                    _startTickCount = Environment.TickCount;

                    _moveEnabled = TouchBegin(args);

                    TrySwipe();
                    TryTouchDown(args);

                    break;

                case TouchActionType.Moved:
                    _moveCounter++;
                    _moveDeltaX += args.Delta.X;
                    _moveDeltaY += args.Delta.Y;

                    // After four moves, dragging stays allowed only if the vertical total times
                    // 1.5 is below the horizontal. E.g. dx 30 with dy 15 gives 22.5 < 30 and
                    // allows it, while dy 25 gives 37.5 and blocks it.
                    if (_moveCounter == 4)
                    {
                        _moveEnabled = _moveEnabled && (Math.Abs(_moveDeltaY) * 1.5) < Math.Abs(_moveDeltaX);
                    }

                    MoveHandler(args);
                    break;

                case TouchActionType.Released:
                case TouchActionType.Cancelled:
                    TouchEnded();

                    // A tap stays under 15 in each direction and under 15 move events.
                    var isTap = Math.Abs(_moveDeltaX) < _tapDistance && Math.Abs(_moveDeltaY) < _tapDistance &&
                                _moveCounter < _maxTapTouchEventsCount;
                    TouchUpHandler(args, isTap);

                    if (isTap) TapHandler(args);
                    break;
            }
        }

        protected virtual bool TouchBegin(TouchActionEventArgs args)
        {
            return true;
        }
        
        protected virtual async void TryTouchDown(TouchActionEventArgs args)
        {
            await Task.Delay(TryTouchDownTickCount);
            // A swipe detected during the delay suppresses the touch-down hook.
            if (_isSwipe) return;
            TouchDownHandler(args);
        }
        
        protected async void TrySwipe()
        {
            // A single-page carousel and arranging never swipe.
            if (LastPageIndex == 0 || _isArranging)
                return;
            
            await Task.Delay(CheckSwipeTickCount);
            
            var dist = _touch.StartPoint.Distance(_touch.Location);
            // The assignment inside the condition records the swipe, which TouchActionHandler and
            // TryTouchDown read later.
            if (_isSwipe = dist > _minMoveToScrollPageDeltaX && Math.Abs(_touch.Offset.X) > Math.Abs(_touch.Offset.Y))
            {
                SwipeHandler(_touch);
            }
        }

        protected virtual void SwipeHandler(TouchActionEventArgs args)
        {
            // Negating the summed delta gives the same sign that MoveHandler produces in
            // _mainLayout.TranslationX by subtracting each delta.
            MovePages(-_moveDeltaX);
        }

        protected bool IsLatched(TouchActionEventArgs args)
        {
            return false;
        }

        protected virtual void MoveHandler(TouchActionEventArgs args)
        {
            // Dragging waits until the horizontal total reaches 20, four moves have passed, the
            // axis check allowed it and 100 ms have elapsed.
            if (_isArranging || Math.Abs(_moveDeltaX) < _minMoveDeltaX || _moveCounter < 4 || !_moveEnabled ||
                _gestureTickCount < TryTouchDownTickCount || LastPageIndex == 0)
                return;

            _mainLayout.TranslationX = _mainLayout.TranslationX - args.Delta.X;
        }

        protected virtual void TouchEnded()
        {
            if (LastPageIndex == 0)
                return;
            // The offset left by dragging picks the page; an offset of exactly zero changes
            // nothing in MovePages.
            MovePages(_mainLayout.TranslationX);
        }

        private void MovePages(double deltaX)
        {
            // A nonzero offset under the threshold snaps back; a negative one goes to the next
            // page, a positive one to the previous.
            if (Math.Abs(deltaX) < _minMoveToScrollPageDeltaX && deltaX != 0)
            {
                ScrollToPage(_currentPage, ScrollTo.Current);
            }
            else
            {
                if (deltaX < 0)
                    ScrollToPage(_nextPage, ScrollTo.Next);
                if (deltaX > 0)
                    ScrollToPage(_prevPage, ScrollTo.Prev);
            }
        }

        protected virtual void ScrollToPage(BaseCarouselPage<TPageData> page, ScrollTo scrollToPage,
            Action finished = null, bool fromPageCreation = false)
        {
            // Animates the layout to the negative of the target page's offset, e.g. a next page at
            // 400 brings the layout to -400, over 400 ms with cubic easing.
            var scrollToAnimationLayoutTestX = new Animation(f =>
            {
                _mainLayout.TranslationX = f;
            }, 
                _mainLayout.TranslationX, -page.TranslationX);

            scrollToAnimationLayoutTestX.Commit(this, CarouselGridAnimation, 16, 400, Easing.CubicOut,
                (d, b) =>
                {
                    // Snapping back needs no reordering, and finished is not invoked on that path.
                    if (scrollToPage == ScrollTo.Current) return;

                    var prevPage = _prevPage;
                    var currentPage = _currentPage;
                    var nextPage = _nextPage;

                    switch (scrollToPage)
                    {
                        // The old previous view is reused as the new next and gets the wrapped
                        // next index's data, e.g. with LastPageIndex 3, moving from 3 to 0 renders
                        // page 1 into it.
                        case ScrollTo.Next:
                            _prevPage = currentPage;
                            _currentPage = nextPage;
                            _nextPage = prevPage;

                            CurrentPageIndex++;
                            if (CurrentPageIndex > LastPageIndex)
                                CurrentPageIndex = 0;

                            var nextData = GetPageData(NextPageIndex);
                            _nextPage.RenderData(nextData, NextPageIndex);
                            break;
                        // Mirror case: the old next view becomes the new previous one and is
                        // rendered with PrevPageIndex data.
                        case ScrollTo.Prev:
                            _prevPage = nextPage;
                            _currentPage = prevPage;
                            _nextPage = currentPage;

                            CurrentPageIndex--;
                            if (CurrentPageIndex < 0)
                                CurrentPageIndex = LastPageIndex;

                            var prevData = GetPageData(PrevPageIndex);
                            _prevPage.RenderData(prevData, PrevPageIndex);
                            break;
                    }

                    // Resets offsets so the new current page sits at zero with the layout back at
                    // zero, where the animation visually ended.
                    UpdateTranslations();
                    _scrollToPageProcess = false;
                    finished?.Invoke();
                });
        }

        protected int NextPageIndex
        {
            get
            {
                // Wraps forward, e.g. LastPageIndex 3 and current 3 give 0; with one page it is
                // always 0.
                var index = CurrentPageIndex + 1;

                if (index > LastPageIndex)
                    index = 0;

                return index;
            }
        }

        protected int PrevPageIndex
        {
            get
            {
                // Wraps backward, e.g. current 0 gives LastPageIndex.
                var index = CurrentPageIndex - 1;

                if (index < 0)
                    index = LastPageIndex;

                return index;
            }
        }

        private async void UpdateTranslations()
        {
            // The side pages are hidden while moved to their new offsets and shown again
            // afterwards.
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
            // All three views get fresh data; only the current one receives the arrange flag.
            var currentData = GetPageData(CurrentPageIndex);
            var nextData = GetPageData(NextPageIndex);
            var prevData = GetPageData(PrevPageIndex);

            _currentPage.RenderData(currentData, CurrentPageIndex, isArrangeProcess);
            _nextPage.RenderData(nextData, NextPageIndex);
            _prevPage.RenderData(prevData, PrevPageIndex);
        }

        protected virtual void UpdatePagePositions()
        {
            UpdateTranslations();
            RefreshPages();
            // The first call makes the grid visible.
            if (!_initialized)
                Opacity = 1;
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

        void ISizeAllocatedMixinClient.OnSizeAllocatedMixin(double width, double height)
        {
            // Size changes after initialization do not reposition the pages here.
            if (_initialized) return;
            UpdatePagePositions();
        }

        double ISizeAllocatedMixinClient.Height => Height;
    }
}
