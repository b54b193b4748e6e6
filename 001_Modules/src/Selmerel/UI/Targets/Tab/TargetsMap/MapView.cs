using System;
using Xamarin.Forms;

namespace JaldaLin
{
    /// <summary>
    /// One target map on screen: the map canvas, the side bar of targets that can be dragged onto it while the map is
    /// unlocked, and the overlay that draws the dragged target.
    /// </summary>
    public class MapView : Grid
    {
        private const String TAG = "MapView";

        private readonly TargetMap _map;
        private readonly TargetsCanvasView _canvas;
        private readonly CanvasGrid _canvasGrid;
        private readonly MapSideBar _sideBar;
        private readonly MapOverlay _overlay;
        private readonly MapDragging _dragging;

        public MapView(TargetMap map)
        {
            Logger.Info(TAG, map.Name);
            _map = map;
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            _sideBar = new MapSideBar { IsVisible = false };
            _canvas = new TargetsCanvasView(map);
            _canvasGrid = new CanvasGrid(_canvas);
            _overlay = new MapOverlay();
            Children.Add(_sideBar, 0, 0);
            Children.Add(_canvasGrid, 1, 0);
            Children.Add(_overlay, 0, 0);
            SetColumnSpan(_overlay, 2);

            _dragging = new MapDragging(this);
            _dragging.BeginDragging += (target, x, y) => _overlay.BeginDragging(target, x, y);
            _dragging.Dragging += (x, y, droppable) => _overlay.OnDragging(x, y, droppable);
            _dragging.EndDragging += EndDraggingHandler;
            _dragging.UnUseTarget += target =>
            {
                _canvas.RemoveTarget(target);
                Refresh();
            };
        }

        private void EndDraggingHandler(bool droppable)
        {
            var (target, location) = _overlay.EndDragging();
            if (target == null || !droppable)
            {
                return;
            }

            var overlay = UIUtils.GetLocationOnPage(_overlay);
            var canvas = UIUtils.GetLocationOnPage(_canvasGrid);
            var point = new Point(location.X + overlay.X - canvas.X, location.Y + overlay.Y - canvas.Y);
            _canvas.AddTarget(target, _canvas.FromDisplay(point));
            Refresh();
        }

        public void Refresh()
        {
            _sideBar.Refresh();
            Invalidate();
        }

        public void Invalidate()
        {
            _canvasGrid.Invalidate();
        }

        public async void TabEditHandler()
        {
            Logger.Info(TAG);
            SelmerelAlert alert = SelmerelNavigation.Current.CreateActionSheet()
                .SetTitle(_map.Name)
                .AddCancel();
            alert.AddItem(_canvas.Unlocked ? "Lock map" : "Unlock map", ToggleLock);
            alert.AddItem("Map options", ShowOptions);
            alert.AddItem("Rename map", Rename);
            alert.AddItem("Close map", () => MapService.Instance.SelectMap(null));
            await alert.Display();
        }

        private void ToggleLock()
        {
            _canvas.Unlocked = !_canvas.Unlocked;
            _sideBar.IsVisible = _canvas.Unlocked;
            Refresh();
        }

        private async void ShowOptions()
        {
            await SelmerelNavigation.Current.ShowPopup(new MapOptionsPopup(_map));
            Invalidate();
        }

        private async void Rename()
        {
            var name = await MapTools.GetName(_map.Name);
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            _map.Name = name;
            MapService.Instance.Save();
        }

        public bool CanTouch(double x, double y)
        {
            return _canvas.Unlocked && _dragging.CanTouch(x, y);
        }

        public void GlobalTouchHandler(TouchActionType type, double x, double y)
        {
            _dragging.GlobalTouchHandler(type, x, y);
        }

        public TView FindViewUnderPoint<TView>(Point point) where TView : View
        {
            return ViewSearchHelper.FindViewUnderPoint<TView>(this, point);
        }
    }
}
