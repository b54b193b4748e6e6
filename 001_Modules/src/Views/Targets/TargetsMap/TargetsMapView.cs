/*
 * Hosts the map tab's content in a Grid, showing a TargetMapCollectionView when MapService has no
 * selected map and a MapView for the selected one otherwise. Refresh does the switching and runs
 * on appearing, on reload, after deleting all maps and on each selected-map change; target updates
 * from the data service only refresh an existing MapView. Edit actions and touches go to the
 * MapView when one is shown; otherwise edit offers deleting all maps. AddMap builds a new map from
 * a generated name and an optional photo and selects it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Timers;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;
using Task = System.Threading.Tasks.Task;

namespace JaldaLin
{
    public class TargetsMapView : Grid, ITargetsView, IDisposable
    {
        private const string TAG = "TargetsMapView";

        private readonly TargetsTab _tab;
        private TargetMapCollectionView _collection;
        private MapView _map;
        /// <summary>
        /// Map object the current MapView was built from, compared by reference in Refresh to
        /// decide whether the view must be rebuilt.
        /// </summary>
        private object _mapSource;

        public TargetsMapView(TargetsTab tab)
        {
            Logger.Info(TAG);

            // Properties
            _tab = tab;

            // Bind
            MapService.Instance.SelectedMapChangedHandler += () => Refresh();
            // Removed again in Dispose.
            DataService.Instance.TargetsUpdated += DataServiceTargetUpdatedHandler;
        }

        void IDisposable.Dispose()
        {
            DataService.Instance.TargetsUpdated -= DataServiceTargetUpdatedHandler;
        }

        private void DataServiceTargetUpdatedHandler(List<ITarget> targets, DataService.TargetUpdateType type)
        {
            // Has no effect while the collection is shown, since _map is then null.
            _map?.Refresh();
        }

        public void OnAppeared()
        {
            Logger.Info(TAG);
            // Maps are validated before Refresh reads the selected map.
            MapService.Instance.ValidateMaps();
            Refresh();
        }

        public void OnDisappearing()
        {
            Logger.Info(TAG);
            // Leaving the tab persists the maps through MapService.
            MapService.Instance.Save();
        }

        public void ReloadData()
        {
            Logger.Info(TAG);
            Refresh();
        }

        public async void TabEditHandler()
        {
            Logger.Info(TAG);

            // Delegate to map
            if (_map != null)
            {
                // While a map is shown, its own edit handling replaces the options below.
                _map.TabEditHandler();
                return;
            }

            // Options
            SelmerelAlert alert = SelmerelNavigation.Current.CreateActionSheet()
                .SetTitle("Edit options")
                .AddCancel();
            alert.AddItem("Delete all maps", DeleteAllMapsHandler);
            await alert.Display();
        }

        private async void DeleteAllMapsHandler()
        {
            // Nothing is deleted unless the user confirms.
            if (!await SelmerelNavigation.Current.DisplayConfirmationAlert())
                return;

            // Delete
            MapService.Instance.DeleteAllMaps();
            Refresh();
        }

        public async void AddMap()
        {
            try
            {
                // Generate map name
                string name = MapTools.GenerateMapName();
                // Without a generated name no map is created and no photo is requested.
                if (string.IsNullOrEmpty(name))
                    return;

                // Take or pick background photo
                var result = await MapMediaHelper.TakeOrPickPhotoAsync();

                // Get background
                TargetMapBackground background = null;
                // An empty photo path leaves the map without a background.
                if (!string.IsNullOrEmpty(result.path))
                {
                    // The whole file is read and stored in the map as base64, alongside the size
                    // the media helper reported.
                    string data = Convert.ToBase64String(System.IO.File.ReadAllBytes(result.path));
                    background = new TargetMapBackground { Data = data, Size = result.size };
                }

                // Create new map
                TargetMap map = MapService.Instance.AddMap(name, background);
                MapService.Instance.SelectMap(map);

                // Cleanup
                name = null;
            }
            catch (Exception e)
            {
                // Failures in naming, photo capture, file reading or map creation are logged and
                // not rethrown; as an async void method, nothing outside sees them.
                Logger.Error(TAG, e);
            }
        }

        private void Refresh()
        {
            Logger.Info(TAG);

            // Get selected map
            // Show summary
            if (MapService.Instance.SelectedMap == null)
            {
                // Remove map
                if (_map != null)
                {
                    Children.Remove(_map);
                    _map = null;
                }

                // Remove collection
                if (_collection != null)
                {
                    Children.Remove(_collection);
                    _collection = null;
                }

                // Add collection
                if (_collection == null)
                {
                    // Both views were dropped above, so each Refresh without a selected map
                    // creates a fresh collection view.
                    _collection = new TargetMapCollectionView();
                    Children.Add(_collection);
                }
            }
            // Show map
            else
            {
                // Remove collection
                if (_collection != null)
                {
                    Children.Remove(_collection);
                    _collection = null;
                }

                // Add map
                if (_map == null || !ReferenceEquals(_mapSource, MapService.Instance.SelectedMap))
                {
                    // Reaching here means no map view exists or the selection is a different map
                    // object, so the old view is replaced.
                    if (_map != null)
                        Children.Remove(_map);
                    _mapSource = MapService.Instance.SelectedMap;
                    _map = new MapView(MapService.Instance.SelectedMap);
                    Children.Add(_map);
                }
            }

            // Redraws the map view if one is shown; null while the collection is shown.
            _map?.Invalidate();
            // Toolbar buttons are updated after every refresh, whichever view is shown.
            _tab.UpdateToolbarButtons();
        }

        #region Interactions

        public bool CanTouch(double x, double y)
        {
            // Touches are claimed only when a map view exists and it accepts the point.
            return _map != null && _map.CanTouch(x, y);
        }

        public void GlobalTouchHandler(TouchActionType type, double x, double y)
        {
            _map?.GlobalTouchHandler(type, x, y);
        }

        #endregion
    }
}
