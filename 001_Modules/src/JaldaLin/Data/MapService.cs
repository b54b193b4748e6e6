using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace JaldaLin
{
    /// <summary>
    /// The target maps (a photo with target icons on it) and the selected one, kept in maps.json beside the database.
    /// </summary>
    public class MapService
    {
        private const String TAG = "MapService";

        private class MapsFile
        {
            public List<TargetMap> Maps = new List<TargetMap>();
            public int SelectedIndex = -1;
        }

        public static MapService Instance { get; } = new MapService();

        public event Action SelectedMapChangedHandler;

        public List<TargetMap> Maps { get; private set; } = new List<TargetMap>();

        public TargetMap SelectedMap { get; private set; }

        private static string FilePath => Path.Combine(Path.GetDirectoryName(DataService.Instance.Connection.DatabasePath), "maps.json");

        public void Initialize()
        {
            Logger.Info(TAG);
            var file = File.Exists(FilePath) ? JsonConvert.DeserializeObject<MapsFile>(File.ReadAllText(FilePath)) : new MapsFile();
            Maps = file.Maps ?? new List<TargetMap>();
            SelectedMap = file.SelectedIndex >= 0 && file.SelectedIndex < Maps.Count ? Maps[file.SelectedIndex] : Maps.FirstOrDefault();
            ValidateMaps();
        }

        public void Save()
        {
            var file = new MapsFile { Maps = Maps, SelectedIndex = Maps.IndexOf(SelectedMap) };
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(file));
        }

        public TargetMap AddMap(string name, TargetMapBackground background)
        {
            var map = new TargetMap { Name = name, Background = background };
            Maps.Add(map);
            Save();
            return map;
        }

        public void SelectMap(TargetMap map)
        {
            SelectedMap = map;
            Save();
            SelectedMapChangedHandler?.Invoke();
        }

        public void DeleteAllMaps()
        {
            Maps.Clear();
            SelectedMap = null;
            Save();
            SelectedMapChangedHandler?.Invoke();
        }

        public void ValidateMaps()
        {
            foreach (var map in Maps)
            {
                map.Items.RemoveAll(item => DataService.Instance.GetTarget(item.TargetId) == null);
            }
        }
    }
}
