/*
 * Base class for a paged carousel grid of tiles. Items sit in pages by TilePosition, with
 * CellsCount slots per page, and the current, previous and next page views show them. A reload
 * pulls items from the subclass, places newly appeared ones, saves and redraws. In arrange mode a
 * long press lifts a tile into a floating copy that follows the finger. Other tiles reflow while
 * it is dragged, and dropping it at an edge throws it to the adjacent page. Subclasses supply
 * storage (GetItems, SaveData, RemoveItems), the layout configuration and the per-tile callbacks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public abstract class CarouselTileGrid<TItem, TView, TPage> : BaseCarouselGrid<IEnumerable<TItem>, TPage>
        where TItem : ITileItem
        where TView : TileView, new()
        where TPage : TileGridPage<TItem, TView>, new()
    {
        #region WaitNewItemsPosition

        /// <summary>
        /// While true, freshly loaded items are kept out of Items until the user picks a slot for
        /// them; ReloadData and AddNewItems both change this flag.
        /// </summary>
        private bool _waitNewItemsPosition;

        /// <summary>
        /// Pending TilePosition for the next new item. ReloadData clears it after every reload, and
        /// so does SetAddMode.
        /// </summary>
        protected int? _addPosition;

        public bool WaitNewItemsPosition
        {
            get
            {
                return _waitNewItemsPosition;
            }
            set
            {
                // The setter always raises the change hook, even when the value is unchanged.
                _waitNewItemsPosition = value;
                OnWaitNewItemsPositionChanged();
            }
        }

        protected abstract void OnWaitNewItemsPositionChanged();

        #endregion

        #region CurrentPageIndex

        /// <summary>
        /// Maps the carousel's page index onto CurrentPage, which counts twice as many pages when
        /// tiles are small. For example, CurrentPage 5 reads as index 2, and setting index 3 stores
        /// 6.
        /// </summary>
        protected override int CurrentPageIndex
        {
            get
            {
                int currentPageIndex = CurrentPage;
                if (GridConfiguration.SmallTiles)
                {
                    currentPageIndex = currentPageIndex / 2;
                }
                return currentPageIndex;
            }

            set
            {
                if (GridConfiguration.SmallTiles)
                {
                    value = value * 2;
                }
                CurrentPage = value;
            }
        }

        protected abstract int CurrentPage { get; set; }

        #endregion

        #region Items

        public IEnumerable<TItem> SelectedItems
        {
            get
            {
                // Deferred query, so it is filtered again against Items each time it is read.
                return Items.Where(x => x.IsSelected);
            }
        }

        protected List<TItem> Items { get; set; }

        #endregion

        /// <summary>
        /// Floating copy of the tile being dragged in arrange mode; it is drawn over the pages and
        /// hidden when no drag is active.
        /// </summary>
        private TView _arrangedTileView { get; set; }

        /// <summary>
        /// Width in pixels of the left and right edge zones that trigger a page move, and of the
        /// highlight strips drawn there.
        /// </summary>
        private double BorderWidth = 80;

        /// <summary>
        /// Number of gesture ticks after which a move on a flash tile counts as a pan.
        /// </summary>
        private int LatchDelayTickCount = 150;

        /// <summary>
        /// Set while a drop is being finished so that a second end request is ignored;
        /// EndArrangeAnimate clears it when its animation completes.
        /// </summary>
        private bool _endArrangeProcess;

        /// <summary>
        /// Token source shared by both throttled calls in MoveHandler.
        /// </summary>
        private CancellationTokenSource _arrangeCts;

        /// <summary>
        /// In-page slot the dragged tile currently targets; it starts at the tile's own
        /// PagePosition.
        /// </summary>
        private int _arrangedPosition;

        private readonly BoxView _leftBorder;

        private readonly BoxView _rightBorder;

        /// <summary>
        /// Center of the floating tile in grid coordinates: its translation plus half its size.
        /// </summary>
        private Point ArrangedLocation => new Point(
                    _arrangedTileView.TranslationX + _arrangedTileView.Width / 2,
                    _arrangedTileView.TranslationY + _arrangedTileView.Height / 2);

        #region GridConfiguration

        protected abstract GridConfiguration GridConfiguration { get; }

        #endregion

        #region Page

        /// <summary>
        /// Uses the explicit page count when one is set, and otherwise the highest page that holds
        /// a placed item.
        /// </summary>
        public override int LastPageIndex
        {
            get
            {
                if (PageCount > 0)
                {
                    return PageCount - 1;
                }
                return _lastPageIndexFromItems;
            }
        }

        /// <summary>
        /// Highest Page among items with a non-negative TilePosition, so a lifted tile at -1 is
        /// ignored; null or empty Items gives 0.
        /// </summary>
        protected virtual int _lastPageIndexFromItems => Items?.Any() != true
                    ? 0
                    : Items.Where(x => x.TilePosition >= 0).Select(x => x.Page).DefaultIfEmpty(0).Max();

        private int _pageCount = 0;

        protected virtual int PageCount
        {
            get
            {
                return _pageCount;
            }

            // Each change is pushed to the page indicator as LastPageIndex + 1 boxes.
            set
            {
                _pageCount = value;
                _activityIndicator.UpdatePageCount(LastPageIndex + 1);
            }
        }

        /// <summary>
        /// Tile views of all three page views; the add mode toggles go through this sequence.
        /// </summary>
        protected IEnumerable<TView> TileViews =>
                            _currentPage.TileViews
                            .Concat(_nextPage.TileViews)
                            .Concat(_prevPage.TileViews);

        #endregion


        #region Tiles And Items

        protected abstract List<TItem> GetItems();

        protected abstract void SaveData(IEnumerable<TItem> items);

        protected abstract void RemoveItems(IEnumerable<TItem> items);

        protected Dictionary<TItem, int> _itemsToArrange { get; set; }

        /// <summary>
        /// True only when the last accepted touch-down belongs to the current touch, i.e. the touch
        /// counter has not moved on since.
        /// </summary>
        protected bool IsTileTouchDown => _touchDownId == _touchCounter;

        public void SetAddMode(bool value)
        {
            // In add mode empty slots become visible so one can be chosen; otherwise only tiles
            // with an item stay visible.
            _addMode = value;
            foreach (var tile in TileViews)
            {
                tile.AddMode = value;
                tile.IsVisible = value || tile.TileItem != null;
                tile.RenderItem();
            }
            _addPosition = null;
        }

        protected void AddNewItems(View tile)
        {
            // The grid row is shifted down by one before use. The slot index is row * Columns +
            // col - 1, so grid row 2, column 3 with 4 columns gives (1 * 4) + 3 - 1 = 6 on the
            // current page.
            var row = Grid.GetRow(tile) - 1;
            var col = Grid.GetColumn(tile);
            _addPosition = TilePositionCalc.GetTilePosition(CurrentPageIndex, (row * GridConfiguration.Columns) + col - 1, GridConfiguration.CellsCount);
            // Clears the waiting flag first so the reload below lets the held-back items in and
            // places them at _addPosition.
            WaitNewItemsPosition = false;
            ReloadData();
        }

        /// <summary>
        /// Upper bound on how many new items one reload will place by itself; a larger batch is
        /// loaded without automatic placement.
        /// </summary>
        protected virtual int MaxNewItemsCount => 1;

        public virtual void ReloadData()
        {
            ReloadData(false);
        }

        public override void InitPage(TPage page)
        {
            page.InitLayout(GridConfiguration);
        }

        /// <summary>
        /// Reloads items from the subclass. With resetNewItems set, the new items are deleted
        /// through RemoveItems instead of being placed.
        /// </summary>
        private void ReloadData(bool resetNewItems)
        {
            var items = GetItems();
            // New items are those from the first loaded item not already in Items onward. This is
            // a deferred query, evaluated against the current Items each time it is used.
            IEnumerable<TItem> newItems = Items == null ? items : items.SkipWhile(x => Items.Contains(x));
            // Automatic placement only runs on a reload after the first one, when 1 to
            // MaxNewItemsCount items are new and no slot choice or reset is pending.
            bool newItemsAdded = items.Count() >= 1 && newItems.Count() >= 1 && newItems.Count() <= MaxNewItemsCount && Items != null && !WaitNewItemsPosition && !resetNewItems;
            var newItem = newItems.FirstOrDefault();
            if (newItemsAdded)
            {
                UpdateNewItemsPosition(newItems);
            }

            // While waiting for a slot, or when resetting, the new items are kept out of the list
            // that becomes Items.
            if (WaitNewItemsPosition && newItems != null || resetNewItems)
            {
                items = items.Where(x => !newItems.Contains(x)).ToList();
            }

            if (resetNewItems)
            {
                RemoveItems(newItems);
            }

            Items = items;

            if (newItemsAdded)
            {
                // Saves only when new items were placed, since placement changed the TilePositions
                // of existing items.
                SaveData(Items);
            }

            // The page count only grows here, so pages left empty are kept.
            if (PageCount < _lastPageIndexFromItems + 1)
            {
                PageCount = _lastPageIndexFromItems + 1;
            }

            RefreshPages();

            // If the pages shrank below the current index, the carousel scrolls back one page.
            if (CurrentPageIndex > LastPageIndex)
            {
                ScrollToPage(_prevPage, ScrollTo.Prev);
            }

            // With nothing left to place, waiting ends so the add mode shown next is switched off.
            if (WaitNewItemsPosition && !newItems.Any())
            {
                WaitNewItemsPosition = false;
            }
            SetAddMode(WaitNewItemsPosition);
            _addPosition = null;

            if (newItemsAdded)
            {
                // Looks up the view after RefreshPages so the callback gets the tile now showing
                // the new item.
                var tile = GetItemView(newItem);
                OnTileAdded(tile);
            }
        }

        protected override void RefreshPages(bool isArrangeProcess = false)
        {
            // Pushes the page count to the indicator after every refresh, because LastPageIndex
            // may now come from the items.
            base.RefreshPages(isArrangeProcess);
            _activityIndicator.UpdatePageCount(LastPageIndex + 1);
        }

        public virtual void ResetNewItems()
        {
            WaitNewItemsPosition = false;
            ReloadData(true);
        }

        public virtual void EndArrangeMode()
        {
            if (_isArranging)
            {
                EndArrangeProcess();
            }

            ArrangeMode = false;

            // True when any item shares its Page and PagePosition with another item, since an
            // item's count of its own slot is at least 1.
            var hasHoleOnSomePage = Items.SkipWhile(x => Items.Count(i => i.PagePosition == x.PagePosition && i.Page == x.Page) == 1).Any();
            var hasSomeMinusOneTilePositionItem = Items.Any(x => x.TilePosition == -1);
            if (hasHoleOnSomePage || hasSomeMinusOneTilePositionItem)
            {
                Debugger.Break();
                return;
            }

            SaveData(Items);
        }

        protected virtual void UpdateNewItemsPosition(IEnumerable<TItem> newItems)
        {
            foreach (var newItem in newItems)
            {
                UpdateNewItemPosition(newItem);
            }
        }

        protected virtual void UpdateNewItemPosition(TItem newItem)
        {
            // Only items at PagePosition 0 are placed here; items that already have another slot
            // are left as they are.
            if (newItem.PagePosition != 0)
            {
                return;
            }

            var newItemPosition = GetNewItemPosition();
            newItem.TilePosition = newItemPosition;
            if (_addPosition != null)
            {
                // A slot chosen by the user, or left by the previous new item in this batch, takes
                // priority over the computed one.
                newItem.TilePosition = (int)_addPosition;
            }

            // Moves the pending slot one past the new item, rolling over to the next page. With
            // CellsCount 12, an item at slot 11 of page 2 leaves the next one at slot 0 of page 3.
            int pagePosition = newItem.PagePosition + 1;
            int pageIndex = newItem.Page;
            if (pagePosition == GridConfiguration.CellsCount)
            {
                pagePosition = 0;
                pageIndex = newItem.Page + 1;
            }
            _addPosition = TilePositionCalc.GetTilePosition(pageIndex, pagePosition, GridConfiguration.CellsCount);

            // Snapshots every TilePosition so ArrangeItems can reflow around the new item starting
            // from its original positions.
            _itemsToArrange = Items.ToDictionary(x => x, x => x.TilePosition);
            ArrangeItems(newItem.PagePosition, newItem.Page);
        }

        private int GetNewItemPosition()
        {
            int newItemPosition = 0;
            int newItemPagePosition = -1;
            int movingPageIndex = CurrentPageIndex;

            // A single selected tile on the current page puts the new item right after it.
            if (SelectedItems.Count() == 1 && SelectedItems.First().Page == CurrentPageIndex)
            {
                movingPageIndex = SelectedItems.First().Page;
                newItemPagePosition = SelectedItems.First().PagePosition + 1;
            }
            else
            {
                var orderedItemsFromPage = Items.Where(x => x.Page == CurrentPageIndex).OrderBy(x => x.PagePosition);
                // Looks for the first free slot on the current page. For example, with slots 0, 1
                // and 3 taken it stops at 2; a full page ends at CellsCount.
                for (int i = 0; i <= GridConfiguration.CellsCount; i++)
                {
                    newItemPagePosition = i;
                    if (!orderedItemsFromPage.Any(x => x.PagePosition == i))
                    {
                        break;
                    }
                }
            }

            if (newItemPagePosition == GridConfiguration.CellsCount)
            {
                // A full current page sends the new item through the thrown tile placement, the
                // same path as a tile dropped at the edge of the screen.
                newItemPosition = TilePositionCalc.GetThrownTilePosition(Items.Cast<ITileItem>(), true, NextPageIndex, PrevPageIndex, LastPageIndex, GridConfiguration.CellsCount);
            }
            else
            {
                newItemPosition = TilePositionCalc.GetTilePosition(movingPageIndex, newItemPagePosition, GridConfiguration.CellsCount);
            }

            return newItemPosition;
        }

        #endregion

        public virtual void OnAppeared()
        {
            ReloadAndRender();
        }

        /// <summary>
        /// Re-renders selected items after the reload so their views show the selection.
        /// </summary>
        protected void ReloadAndRender()
        {
            ReloadData();
            foreach (var item in SelectedItems)
            {
                RenderItem(item);
            }
        }

        protected bool _addMode;

        protected CarouselTileGrid()
        {
            // Two half-transparent white strips, BorderWidth wide, at the left and right edges.
            // They ignore input so touches reach the tiles below, and they stay hidden until a
            // border blink.
            _leftBorder = new BoxView();
            _leftBorder.InputTransparent = true;
            _leftBorder.IsVisible = false;
            _leftBorder.Color = SelmerelColors.White.MultiplyAlpha(0.5);
            _leftBorder.WidthRequest = BorderWidth;
            _leftBorder.HorizontalOptions = LayoutOptions.Start;
            _leftBorder.VerticalOptions = LayoutOptions.Fill;

            _rightBorder = new BoxView();
            _rightBorder.InputTransparent = true;
            _rightBorder.IsVisible = false;
            _rightBorder.Color = SelmerelColors.White.MultiplyAlpha(0.5);
            _rightBorder.WidthRequest = BorderWidth;
            _rightBorder.HorizontalOptions = LayoutOptions.End;
            _rightBorder.VerticalOptions = LayoutOptions.Fill;

            Children.Add(_leftBorder);
            Children.Add(_rightBorder);

            _arrangeCts = new CancellationTokenSource();
            _arrangedTileView = new TView()
            {
                Margin = 0d,
                BackgroundColor = SelmerelColors.Black,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false
            };
            // The floating tile and the indicator are added after the edge strips;
            // UpdatePagePositions raises them above the pages again.
            Children.Add(_arrangedTileView);
            _activityIndicator = new CarouselScrollActivityIndicator();
            Children.Add(_activityIndicator);
        }

        #region Page Data

        protected override IEnumerable<TItem> GetPageData(int pageIndex)
        {
            // A page covers TilePositions from pageIndex * CellsCount up to just below the next
            // page's start. With CellsCount 12, page 2 shows positions 24 to 35.
            return Items.Where(x => (x.TilePosition >= pageIndex * GridConfiguration.CellsCount) && (x.TilePosition < ((pageIndex + 1) * GridConfiguration.CellsCount)));
        }

        #endregion

        #region Touch

        private TView _touchedTile;

        private readonly CarouselScrollActivityIndicator _activityIndicator;

        private int _lastPageMoveTickCount = 0;
        private int _longPressTickCount = 0;
        private bool _tileWasThrown = false;

        /// <summary>
        /// Value of the touch counter at the last accepted touch-down, used by IsTileTouchDown.
        /// </summary>
        private long _touchDownId;

        protected override void TouchDownHandler(TouchActionEventArgs args)
        {
            var tile = _currentPage.GetTileByLocation(args.Location);
            // In arrange mode only flash tiles get touch-down handling, and empty slots get none.
            if (tile?.TileItem == null || (!tile.TileItem.IsFlash && ArrangeMode)) //FlashTiles can be on touchdown and on ArrangeMode
            {
                return;
            }
            _touchDownId = _touchCounter;
            OnTileTouchDown(tile);
        }

        protected override async void TouchUpHandler(TouchActionEventArgs args, bool isTap)
        {
            var tile = _currentPage.GetTileByLocation(args.StartPoint);
            if (tile?.TileItem == null)
            {
                return;
            }

            // The short delay lets swipe detection settle, so a touch-up that ended a swipe does
            // not count as a tile tap.
            await Task.Delay(100);
            if (IsTileTouchDown && !_isSwipe)
            {
                OnTileTouchUp(tile, isTap);
            }
        }

        protected override async void LongPressHandler(Point point)
        {
            var tile = _currentPage.GetTileByLocation(point);
            if (tile == null || !tile.IsVisible)
            {
                return;
            }

            OnTileLongPress(tile);

            // Dragging starts only in arrange mode and only while the carousel is at rest, not
            // shifted sideways.
            if (!ArrangeMode || _mainLayout.TranslationX != 0)
            {
                return;
            }

            // Snapshot of every other item's position, restored before each reflow so repeated
            // moves do not build on earlier ones.
            _itemsToArrange = Items.Where(x => x.TilePosition != tile.TileItem.TilePosition).ToDictionary(x => x, x => x.TilePosition);

            _tileWasThrown = false;
            _longPressTickCount = Environment.TickCount;

            // Places the floating copy exactly over the pressed tile before showing it.
            _arrangedTileView.WidthRequest = tile.Width;
            _arrangedTileView.HeightRequest = tile.Height;
            _arrangedTileView.TranslationX = tile.X;
            _arrangedTileView.TranslationY = tile.Y;
            _arrangedTileView.TileItem = tile.TileItem;
            _arrangedPosition = tile.TileItem.PagePosition;

            await Task.Delay(20);

            _arrangedTileView.IsVisible = true;
            // Lifts the copy: scale grows to 1.1 and opacity drops to 0.8.
            var arrangeAppear = new Animation(f =>
            {
                _arrangedTileView.Scale = 1 + (0.1 * f);
                _arrangedTileView.Opacity = 1 - (0.2 * f);
            }, 0, 1);

            var touchID = _touch.Id;
            arrangeAppear.Commit(this, StartArrangeAnimation, 16, 250, Easing.CubicOut, async (d, b) =>
            {
                // After the lift and a short wait, a drag whose touch has ended, or has been
                // replaced by a new touch, is finished straight away.
                await Task.Delay(400);
                var isTouchActive = _touch.Type == TouchActionType.Move || _touch.Type == TouchActionType.Pressed;
                if (_isArranging && (!isTouchActive || touchID != _touch.Id))
                {
                    EndArrangeProcess();
                }
            });

            await Task.Delay(20);

            // The original tile is hidden and its TilePosition set to -1, which marks it as
            // lifted. Page data and the last page index then skip it.
            tile.IsVisible = false;
            tile.TileItem.TilePosition = -1;
            base.LongPressHandler(point);
        }

        protected override bool TouchBegin(TouchActionEventArgs args)
        {
            // The result is false only for a touch that starts on a flash tile outside arrange
            // mode; that tile is remembered for panning.
            if (ArrangeMode)
            {
                return true;
            }
            var tile = _currentPage.GetTileByLocation(args.Location);
            if (tile?.TileItem == null)
            {
                return true;
            }
            _touchedTile = tile;
            return !tile.TileItem.IsFlash;
        }

        protected override void MoveHandler(TouchActionEventArgs args)
        {
            base.MoveHandler(args);
            // Shows the page indicator once a horizontal move passes the scroll threshold, if
            // there is more than one page and no tile is being dragged.
            if (_moveEnabled && _moveDeltaX > _minMoveToScrollPageDeltaX && _activityIndicator.Opacity == 0 && LastPageIndex != 0 && !_isArranging)
            {
                _activityIndicator.FadeTo(1, 150, Easing.CubicOut);
            }

            if (!ArrangeMode)
            {
                if (_touchedTile?.TileItem != null)
                {
                    if (_touchedTile.TileItem.IsFlash)
                        if (_gestureTickCount > LatchDelayTickCount && !_isSwipe && IsTileTouchDown)
                        {
                            OnFlashTilePan(_touchedTile, args.StartPoint.Distance(args.Location));
                        }
                }
            }

            if (!ArrangeMode || !_isArranging)
            {
                return;
            }

            // Moves the floating tile against the touch delta so it follows the finger.
            _arrangedTileView.TranslationX -= args.Delta.X;
            _arrangedTileView.TranslationY -= args.Delta.Y;

            // Inside an edge zone a page move is tried every 20 ms; elsewhere the reflow runs at
            // most every 200 ms.
            if (ArrangedLocation.X < BorderWidth || ArrangedLocation.X > _mainLayout.Width - BorderWidth)
            {
                Throttling.Run(20, ref _arrangeCts, MovePages);
            }
            else
            {
                Throttling.Run(200, ref _arrangeCts, ArrangeProcessThrottled);
            }
        }

        private void ArrangeProcessThrottled()
        {
            ArrangeProcess(false);
        }

        private async void MovePages()
        {
            // Page moves are limited to one per 1.5 s, and none start within 0.5 s of the long
            // press that lifted the tile.
            var tickCount = Environment.TickCount - _lastPageMoveTickCount;
            var longTickCount = Environment.TickCount - _longPressTickCount;
            if (_lastPageMoveTickCount > 0 && tickCount < 1500)
            {
                return;
            }
            if (longTickCount < 500)
            {
                return;
            }
            _lastPageMoveTickCount = Environment.TickCount;
            var isTouchActive = _touch.Type == TouchActionType.Move || _touch.Type == TouchActionType.Pressed;
            if (!_arrangedTileView.IsVisible || LastPageIndex == 0 || !isTouchActive || _endArrangeProcess)
            {
                return;
            }

            _scrollToPageProcess = true;
            // The direction is fixed now; after the blink the tile must still be in an edge zone
            // on the same side, and not thrown, before the page scrolls.
            bool isMoveToPrevPage = ArrangedLocation.X < BorderWidth;
            BorderBlink(action: () =>
            {
                if (!_tileWasThrown && ((ArrangedLocation.X < BorderWidth || ArrangedLocation.X > _mainLayout.Width - BorderWidth) && ((ArrangedLocation.X < BorderWidth) == isMoveToPrevPage)))
                {
                    if (isMoveToPrevPage)
                    {
                        ScrollToPage(_prevPage, ScrollTo.Prev);
                    }
                    else
                    {
                        ScrollToPage(_nextPage, ScrollTo.Next);
                    }
                }
            },
            borderAppearLength: 1000);
        }

        private async void BorderBlink(Action action = null, uint borderAppearLength = 20)
        {
            var isMoveToPrevPage = ArrangedLocation.X < BorderWidth;
            var border = isMoveToPrevPage ? _leftBorder : _rightBorder;
            border.Opacity = 0;
            border.IsVisible = true;
            // Any length above 20 becomes a 250 ms fade with a 500 ms hold, so the 1000 passed by
            // MovePages gives a slow blink; otherwise 20 ms and 20 ms.
            borderAppearLength = borderAppearLength > 20 ? (uint)250 : (uint)20;
            await border.FadeTo(1, borderAppearLength);
            await Task.Delay(borderAppearLength > 20 ? 500 : 20);
            action?.Invoke();
            await border.FadeTo(0, 250);
            border.IsVisible = false;
        }

        private void ArrangeProcess(bool end)
        {
            if (_arrangedTileView.TileItem == null)
            {
                return;
            }

            // While dragging, the reflow runs only when the target slot changes or the tile is
            // over a page other than its own.
            var newPosition = _currentPage.GetArrangePosition(ArrangedLocation, end);
            if (newPosition == _arrangedPosition && _arrangedTileView.TileItem.Page == CurrentPageIndex)
            {
                return;
            }

            _arrangedPosition = newPosition;
            ArrangeItems(_arrangedPosition, CurrentPageIndex);
        }

        private void ArrangeItems(int fromPosition, int fromPage)
        {
            if (_itemsToArrange == null)
            {
                return;
            }

            // Restores each item's snapshot position before TilePositionCalc reflows them around
            // the target slot.
            TilePositionCalc.ArrangeItems(_itemsToArrange
                             .Select(x =>
                             {
                                 x.Key.TilePosition = x.Value;
                                 return x.Key;
                             })
                             .ToList()
                             .Cast<ITileItem>(), fromPosition, fromPage, LastPageIndex, GridConfiguration.CellsCount);

            // If the reflow pushed items onto a page just past the last counted one, a page is
            // added and the subclass is notified.
            if (_lastPageIndexFromItems == PageCount)
            {
                PageCount++;
                OnPageAutomaticallyAddedAfterArrangingTiles();
            }
            RefreshPages(true);
        }

        protected override void TouchEnded()
        {
            // A touch that ends during a drag finishes the drop instead of the base touch
            // handling.
            if (ArrangeMode && _isArranging && _arrangedTileView.TileItem != null)
            {
                EndArrangeProcess();
                return;
            }
            base.TouchEnded();
        }

        private async void EndArrangeProcess()
        {
            if (!ArrangeMode || _endArrangeProcess)
            {
                return;
            }
            _endArrangeProcess = true;

            // The tile counts as thrown when its center is within a quarter of its width of either
            // edge, or when a page scroll was started. A 200 px tile thrown near the left needs a
            // center X below 50.
            if (ArrangedLocation.X < 0.25 * _arrangedTileView.Width ||
                ArrangedLocation.X > Width - 0.25 * _arrangedTileView.Width ||
                _scrollToPageProcess)
            {
                _tileWasThrown = true;
                BorderBlink(action: () =>
                {
                    EndArrangeWithThrownTile();
                });
                return;
            }

            ArrangeProcess(true);
            // Outside a throw, the final reflow runs and the tile takes its target slot on the
            // current page.
            _arrangedTileView.TileItem.TilePosition = TilePositionCalc.GetTilePosition(CurrentPageIndex, _arrangedPosition, GridConfiguration.CellsCount);
            EndArrangeAnimate(_arrangedPosition);
        }

        private async void EndArrangeWithThrownTile()
        {
            // The tile goes to the next page when dropped right of the grid's center, otherwise to
            // the previous one.
            var next = ArrangedLocation.X > Bounds.Center.X;
            var page = next ? _nextPage : _prevPage;
            var scrollTo = next ? ScrollTo.Next : ScrollTo.Prev;
            // Highest page before the throw, compared afterwards to see whether the placement
            // created a new page.
            var maxPageIndex = Items.Max(x => x.Page);
            var newTilePosition = TilePositionCalc.GetThrownTilePosition(Items.Cast<ITileItem>(), next, NextPageIndex, PrevPageIndex, LastPageIndex, GridConfiguration.CellsCount, () =>
            {
                page.FadeTo(0, 100);
            });

            if (!this.AnimationIsRunning(CarouselGridAnimation))
            {
                ScrollToPage(page, scrollTo);
            }
            // When a backward throw raised the highest page, the current index is bumped by one.
            if (Items.Max(x => x.Page) > maxPageIndex && !next)
            {
                CurrentPageIndex += 1;
            }
            _arrangedTileView.TileItem.TilePosition = newTilePosition;

            // Gives the page scroll time to finish before the tile flies to its new slot.
            await Task.Delay(500);

            EndArrangeAnimate(_arrangedTileView.TileItem.PagePosition);
        }

        private void EndArrangeAnimate(int pagePosition)
        {
            // Target tile and its location are read from the current page before the animation
            // starts.
            var tile = _currentPage.GetTileByPagePosition(pagePosition);
            var tileLocation = _currentPage.GetTileLocation(pagePosition);

            // Flies the floating tile to the slot over 300 ms while opacity and scale return to 1.
            var arrangeAppear = new Animation(tx =>
            {
                _arrangedTileView.TranslationX = tx;

            }, _arrangedTileView.TranslationX, tileLocation.X);
            arrangeAppear.Add(0, 1, new Animation(ty =>
            {
                _arrangedTileView.TranslationY = ty;
            }, _arrangedTileView.TranslationY, tileLocation.Y));
            arrangeAppear.Add(0, 1, new Animation(f =>
            {
                _arrangedTileView.Opacity = f;

            }, _arrangedTileView.Opacity, 1));
            arrangeAppear.Add(0, 1, new Animation(s =>
            {
                _arrangedTileView.Scale = s;
            }, _arrangedTileView.Scale, 1));

            arrangeAppear.Commit(this, EndArrangeAnimation, 16, 300, Easing.CubicOut, async (d, b) =>
            {
                // The carousel shows the page the tile landed on, and the reload then renders the
                // stored positions.
                CurrentPageIndex = _arrangedTileView.TileItem.Page;
                tile.IsVisible = true;
                ReloadData();
                _activityIndicator.SelectPageBox(CurrentPageIndex);
                _currentPage.Opacity = 1;
                await Task.Delay(20);
                // The short delay lets the reloaded page draw before the floating copy is hidden
                // and the drag state is cleared for the next long press.
                _arrangedTileView.IsVisible = false;
                _arrangedTileView.TileItem = null;
                _isArranging = false;
                _endArrangeProcess = false;
            });
        }

        protected override void TapHandler(TouchActionEventArgs args)
        {
            base.TapHandler(args);
            var tile = _currentPage.GetTileByLocation(args.Location);
            if (tile == null || !tile.IsVisible)
            {
                return;
            }
            HandleTileClicked(tile);
        }

        #endregion

        #region TileChange

        protected void DeselectAllTiles()
        {
            _currentPage.DeselectAllTiles();
            _prevPage.DeselectAllTiles();
            _nextPage.DeselectAllTiles();
            foreach (var item in Items)
            {
                item.IsSelected = false;
            }
        }

        public void RenderItem(TItem item)
        {
            var itemView = GetItemView(item);
            itemView?.RenderItem();
        }

        protected TView GetItemView(TItem item)
        {
            var itemView = (TView)_currentPage.GetTileView(item);
            if (itemView == null)
            {
                itemView = (TView)_prevPage.GetTileView(item);
                if (itemView == null)
                {
                    itemView = (TView)_nextPage.GetTileView(item);
                }
            }
            return itemView;
        }

        #endregion

        #region AddPage

        protected virtual void OnAddEmptyPage(bool next)
        {
            // Adding after the last page shifts nothing, so no save is needed.
            var isLastPage = next && CurrentPageIndex == LastPageIndex;

            // Forward inserts shift pages after the current one; backward inserts also shift the
            // current page. With CellsCount 12, an item at 30 moves to 42.
            var tilesAfterInNextPage = next ? Items.Where(x => x.Page > CurrentPageIndex).ToList() :
                                              Items.Where(x => x.Page >= CurrentPageIndex).ToList();
            foreach (var item in tilesAfterInNextPage)
            {
                item.TilePosition += GridConfiguration.CellsCount;
            }

            if (!isLastPage)
            {
                SaveData(Items);
            }
        }

        public void AddEmptyPage(bool next)
        {
            if (this.AnimationIsRunning(CarouselGridAnimation))
            {
                return;
            }

            // The page count grows before the shift so the new page exists when the pages are
            // refreshed.
            PageCount++;
            OnAddEmptyPage(next);

            TPage pageView = next ? _nextPage : _prevPage;
            // The target page view starts invisible and fades in after the scroll.
            pageView.Opacity = 0;
            ScrollToPage(pageView, next ? ScrollTo.Next : ScrollTo.Prev, finished: async () =>
            {
                if (!next)
                {
                    // After a backward insert the index is set to NextPageIndex before refreshing
                    // the pages.
                    CurrentPageIndex = NextPageIndex;
                }
                RefreshPages();
                await Task.Delay(50);
                await pageView.FadeTo(1, 150);
            }, fromPageCreation: true);
        }

        #endregion

        #region UpdatePages

        protected override void ScrollToPage(BaseCarouselPage<IEnumerable<TItem>> page, ScrollTo scrollToPage, Action finished = null, bool fromPageCreation = false)
        {
            this.AbortAnimation("CarouselScrollIndicatorAnimation");

            // Works out the page the scroll will land on, only so the indicator can highlight it.
            var pageIndex = CurrentPageIndex;
            if (scrollToPage == ScrollTo.Next)
            {
                pageIndex = NextPageIndex;
            }
            if (scrollToPage == ScrollTo.Prev)
            {
                // A scroll that follows a backward page insert targets one past PrevPageIndex,
                // wrapping to 0 if that passes the last page.
                pageIndex = fromPageCreation ? PrevPageIndex + 1 : PrevPageIndex;
                if (pageIndex > LastPageIndex)
                {
                    pageIndex = 0;
                }
            }
            if (LastPageIndex != 0)
            {
                // Over 1.5 s the indicator fades in during the first 10 %, selects the target box
                // when that part ends, then fades out during the last 30 %.
                var animateIndicator = new Animation()
                {
                    {
                        0,
                        0.1,
                        new Animation(
                            f => _activityIndicator.Opacity = f,
                            _activityIndicator.Opacity,
                            1,
                            Easing.CubicOut,
                        () =>
                        {
                            _activityIndicator.SelectPageBox(pageIndex);
                        }
                        )
                    },
                    {
                        0.7, 1, new Animation(f => _activityIndicator.Opacity = f, 1, 0, Easing.Linear)
                    }
                };
                animateIndicator.Commit(this, "CarouselScrollIndicatorAnimation", 16, 1500);
            }

            base.ScrollToPage(page, scrollToPage, finished);
        }

        protected override void UpdatePagePositions()
        {
            base.UpdatePagePositions();

            // Keeps the floating tile and the indicator drawn above the page views after they are
            // repositioned.
            RaiseChild(_arrangedTileView);
            RaiseChild(_activityIndicator);
        }

        #endregion

        #region Remove Pages

        protected virtual void OnRemoveCurrentPage()
        {
            var currentPageItems = Items.Where(x => x.Page == CurrentPageIndex);
            RemoveItems(currentPageItems);
            // Items on later pages are captured before Items is replaced; the same objects are
            // then shifted down by one page.
            var tilesAfterInNextPages = Items.Where(x => x.Page > CurrentPageIndex).ToList();
            Items = Items.Where(x => x.Page != CurrentPageIndex).ToList();
            foreach (var item in tilesAfterInNextPages)
            {
                item.TilePosition -= GridConfiguration.CellsCount;
            }
        }

        public async void RemoveCurrentPage()
        {
            // Asks for confirmation only when the page still holds items.
            if (Items.Any(x => x.Page == CurrentPageIndex))
            {
                var alert = await SelmerelNavigation.Current
                .CreateAlert()
                .SetTitle(Localization.Current.grid_remove_page)
                .SetMessage(Localization.Current.grid_remove_not_empty_page_confirmation)
                .DisplayConfirmation();
                if (!alert)
                {
                    return;
                }
            }

            await _currentPage.FadeTo(0, 250);
            OnRemoveCurrentPage();
            if (PageCount > 0)
            {
                PageCount--;
            }

            // Removing the last page while it is shown moves the view to the first page.
            if (CurrentPageIndex > LastPageIndex)
            {
                CurrentPageIndex = 0;
            }
            RefreshPages();
            SaveData(Items);
            await _currentPage.FadeTo(1, 250);
        }

        #endregion

        protected virtual void OnTileTouchDown(TView tile) { }

        protected virtual void OnTileTouchUp(TView tile, bool isTap) { }

        protected virtual void OnTileLongPress(TView tile) { }

        protected virtual void OnFlashTilePan(TView tile, double distance) { }

        protected virtual void HandleTileClicked(TView tile) { }

        protected virtual void OnTileAdded(TView tile) { }
    }
}
