using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JaldaLin
{
    /// <summary>
    /// The app's data: targets, lights, programs and their pages, scenes, layers and colours,
    /// kept in the SQLite database of SelmerelConnection (lights and layers also in memory).
    /// </summary>
    public partial class DataService : INotifyPropertyChanged
    {
        private const String TAG = "DataService";

        public const int LAYERS_COUNT = 512;
        public const int MAX_SET_ADDRESS = 255;

        public enum TargetUpdateType
        {
            Added,
            Updated,
            Deleted,
            Selected,
            Brightness,
            LastProgram,
            Identify,
            Reorder,
            Pause
        }

        public static DataService Instance { get; } = new DataService();

        private readonly object _lock = new object();
        private List<ILight> _lights = new List<ILight>();
        private Dictionary<int, ILayer> _layers = new Dictionary<int, ILayer>();
        private readonly Dictionary<int, IProgram> _programs = new Dictionary<int, IProgram>(); // one object per program row: the tile grids compare by reference
        private readonly Dictionary<int, ITarget> _targets = new Dictionary<int, ITarget>(); // and per target row
        private NewProgram _newProgram;
        private IProgram _programForEditor;

        public event PropertyChangedEventHandler PropertyChanged;

        public event Action<List<ITarget>, TargetUpdateType> TargetsUpdated;

        public event EventHandler OnTargetSelectionChangedHandler;

        public SelmerelConnection Connection { get; private set; }

        public IReadOnlyList<IndexedColorList> IndexedColors { get; private set; }

        public LightFilter LightFilter { get; set; } = new LightFilter();

        public TargetFilter TargetFilter { get; set; } = new TargetFilter();

        public ObservableCollection<LightVM> LightsVmCollection { get; private set; } = new ObservableCollection<LightVM>();

        public IProgram SelectedProgram { get; private set; }

        public IProgram EditedScene { get; set; }

        public bool TransmitProgramOnEditorAppear { get; set; }

        public void Initialize(string dbPath, List<IndexedColorList> indexedColors)
        {
            Logger.Info(TAG, dbPath);
            Connection?.Close();
            Connection = SelmerelConnection.Create(dbPath);
            _programs.Clear();
            _targets.Clear();
            Connection.CreateDatabaseTables();
            IndexedColors = indexedColors ?? new List<IndexedColorList>();
            LoadLights();
            LoadLayers();
            SelectedProgram = null;
            _programForEditor = null;
            _newProgram = null;
            EditedScene = null;
        }

        private void Store(object item, Type type, int id, bool asNew)
        {
            if (asNew || id == 0) Connection.Insert(item, type);
            else Connection.Update(item, type);
        }

        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #region Targets

        public IEnumerable<ITarget> GetAllTargets()
        {
            return Connection.Table<Target>().ToList().Select(t => _targets.TryGetValue(t.Id, out var known) ? known : _targets[t.Id] = t).OrderBy(t => t.Position).ToList();
        }

        public IEnumerable<ITarget> GetTargets()
        {
            return GetAllTargets().Where(t => !t.IsDeleted).ToList();
        }

        public IEnumerable<ITarget> GetDeletedTargets()
        {
            return GetAllTargets().Where(t => t.IsDeleted).ToList();
        }

        public IEnumerable<ITarget> FindTargets(Func<ITarget, bool> predicate)
        {
            return GetTargets().Where(predicate).ToList();
        }

        public ITarget FindTarget(Func<ITarget, bool> predicate)
        {
            return GetTargets().FirstOrDefault(predicate);
        }

        public ITarget GetTarget(int id)
        {
            return GetAllTargets().FirstOrDefault(t => t.Id == id);
        }

        public ITarget GetTarget(Guid uniqueId)
        {
            return GetAllTargets().FirstOrDefault(t => t.UniqueId == uniqueId);
        }

        public IEnumerable<ITarget> GetSelectedTargets()
        {
            return FindTargets(t => t.IsSelected);
        }

        public IEnumerable<ITarget> GetSelectedTargetsForBrightness()
        {
            return GetSelectedTargets();
        }

        public IEnumerable<ITarget> GetSelectedTargetsForBrightness2()
        {
            var selected = GetSelectedTargets().ToList();
            return selected.Any(t => t.Type == TargetTypes.All) ? GetTargets() : selected;
        }

        public IEnumerable<ITarget> GetSetTargets()
        {
            return FindTargets(t => t.Type == TargetTypes.Set);
        }

        public IEnumerable<ITarget> GetSortedSetTargets()
        {
            return GetSetTargets().OrderBy(t => t.SetAddress).ToList();
        }

        public IEnumerable<ITarget> GetFilteredAndSortedTargets()
        {
            return GetFilteredAndSortedTargets(TargetFilter);
        }

        public IEnumerable<ITarget> GetFilteredAndSortedTargets(TargetFilter filter)
        {
            return TargetFilter.SortAndFilterTargets(filter, GetTargets()).ToList();
        }

        public bool IsOnlySetTargetsSelected()
        {
            var selected = GetSelectedTargets().ToList();
            return selected.Any() && selected.All(t => t.Type == TargetTypes.Set);
        }

        public bool HasAllLightsTarget()
        {
            return GetTargets().Any(t => t.Type == TargetTypes.All);
        }

        public bool IsSetExists(int address)
        {
            return GetSetTargets().Any(t => t.SetAddress == address);
        }

        public int GetAddressForNewSet()
        {
            var used = new HashSet<int>(GetAllTargets().Where(t => t.Type == TargetTypes.Set).Select(t => t.SetAddress));
            for (int address = 1; address <= MAX_SET_ADDRESS; address++)
            {
                if (!used.Contains(address) && !_lights.Any(l => l.SetIsLightIn(address))) return address;
            }
            return -1;
        }

        public double GetTargetsMaxProgramBrightness()
        {
            var selected = GetSelectedTargets().ToList();
            return selected.Any() ? selected.Max(t => t.ProgramBrightness) : 1.0;
        }

        public IEnumerable<ITarget> GetAutoBeatTargets()
        {
            return FindTargets(t => t.AutoBeat);
        }

        public IEnumerable<ITarget> GetAutoBeatTargetsUpdate(ITarget target, bool autoBeat)
        {
            var targets = target.Type == TargetTypes.All ? GetTargets().ToList() : new List<ITarget> { target };
            foreach (var t in targets) t.AutoBeat = autoBeat;
            return targets;
        }

        private int GetNextTargetPosition()
        {
            var targets = GetTargets().ToList();
            var tilePosition = targets.Any() ? targets.Max(t => t.TilePosition) + 1 : 0;
            return TilePositionCalc.GetPosition(tilePosition / 12, tilePosition % 12);
        }

        public void InsertTarget(ITarget target)
        {
            AddTarget(target, false);
        }

        public void AddTarget(ITarget target, bool silent)
        {
            if (target.UniqueId == Guid.Empty) target.UniqueId = Guid.NewGuid();
            Connection.Insert(target, typeof(Target));
            _targets[target.Id] = target;
            if (!silent) RaiseTargetsUpdated(new List<ITarget> { target }, TargetUpdateType.Added);
        }

        private void AddNewTarget(ITarget target)
        {
            target.Position = GetNextTargetPosition();
            AddTarget(target, false);
        }

        public void AddSetTarget(ITarget target)
        {
            target.Type = TargetTypes.Set;
            if (target.Id != 0 && GetTarget(target.Id) != null)
            {
                UpdateTarget(target);
                return;
            }
            AddNewTarget(target);
        }

        public void AddProductTarget(ITarget target, int prodId, string name)
        {
            target.Type = TargetTypes.Product;
            target.ProdId = prodId;
            target.Name = name;
            AddNewTarget(target);
        }

        public void AddAllLightsTarget(ITarget target)
        {
            target.Type = TargetTypes.All;
            target.ProdId = 0;
            target.LightUuid = 0;
            AddNewTarget(target);
        }

        public void AddTappingTarget(ITarget target)
        {
            target.Type = TargetTypes.Tapping;
            AddNewTarget(target);
        }

        public void UpdateTarget(ITarget target)
        {
            UpdateTarget(target, TargetUpdateType.Updated);
        }

        public void UpdateTarget(ITarget target, TargetUpdateType type)
        {
            UpdateTargets(new[] { target }, type);
        }

        public void UpdateTargets(IEnumerable<ITarget> targets)
        {
            UpdateTargets(targets, TargetUpdateType.Updated);
        }

        public void UpdateTargets(IEnumerable<ITarget> targets, TargetUpdateType? type)
        {
            var list = targets.ToList();
            Connection.RunInTransaction(() =>
            {
                foreach (var target in list) Connection.Update(target, typeof(Target));
                foreach (var target in list) _targets[target.Id] = target;
            });
            if (type.HasValue) RaiseTargetsUpdated(list, type.Value);
        }

        public void DeleteTargets(IEnumerable<ITarget> targets)
        {
            var list = targets.ToList();
            foreach (var target in list)
            {
                target.IsDeleted = true;
                target.IsSelected = false;
            }
            UpdateTargets(list, TargetUpdateType.Deleted);
            ValidateTargetSelection();
        }

        public void DeleteAllTargets()
        {
            Connection.DeleteAll<Target>();
            _targets.Clear();
        }

        public void FinalizeDeletedTargetRestore(ITarget target, ITarget deletedTarget)
        {
            if (deletedTarget == null) return;
            target.Position = deletedTarget.Position;
            Connection.Delete<Target>(deletedTarget.Id);
            _targets.Remove(deletedTarget.Id);
            UpdateTarget(target, TargetUpdateType.Added);
        }

        public IEnumerable<ITarget> SelectTarget(ITarget target)
        {
            var changed = new List<ITarget> { target };
            target.IsSelected = !target.IsSelected;
            if (target.IsSelected)
            {
                var others = target.Type == TargetTypes.All
                    ? FindTargets(t => t.IsSelected && t.Id != target.Id)
                    : FindTargets(t => t.IsSelected && t.Type == TargetTypes.All && t.Id != target.Id);
                foreach (var other in others)
                {
                    other.IsSelected = false;
                    changed.Add(other);
                }
            }
            UpdateTargets(changed, TargetUpdateType.Selected);
            OnTargetSelectionChangedHandler?.Invoke(this, EventArgs.Empty);
            return changed;
        }

        public void DeselectAllTargets()
        {
            var selected = GetSelectedTargets().ToList();
            foreach (var target in selected) target.IsSelected = false;
            UpdateTargets(selected, TargetUpdateType.Selected);
        }

        public void EnsureAllTargetsSelected()
        {
            if (GetSelectedTargets().Any()) return;
            var all = FindTarget(t => t.Type == TargetTypes.All);
            if (all != null) SelectTarget(all);
        }

        public void ValidateTargetSelection()
        {
            if (GetSelectedTargets().Any()) return;
            var first = FindTarget(t => t.Type == TargetTypes.All) ?? GetTargets().FirstOrDefault();
            if (first != null) SelectTarget(first);
        }

        public void RefreshTargetObserver()
        {
            var master = (double)SelmerelPref.sp_master_brightness;
            var selected = IsOnlySetTargetsSelected() ? null : GetSelectedTargets().FirstOrDefault();
            TargetsObserver.Refresh(new TargetsObserver.Configuration
            {
                CurrentMaster = selected?.Brightness ?? master,
                MasterForSubmasters = master,
                MaxProgramBrightness = GetTargetsMaxProgramBrightness()
            });
        }

        private void RaiseTargetsUpdated(List<ITarget> targets, TargetUpdateType type)
        {
            TargetsUpdated?.Invoke(targets, type);
        }

        #endregion

        #region Programs and pages

        public IEnumerable<IProgram> GetPrograms()
        {
            return GetPrograms(false);
        }

        public IEnumerable<IProgram> GetPrograms(bool all)
        {
            var programs = Connection.Table<ProgramEntity>().ToList().Where(p => all || p.IsTile);
            return programs.Select(p => _programs.TryGetValue(p.Id, out var known) ? known : _programs[p.Id] = Loaded(p)).OrderBy(p => p.Position).ToList();
        }

        public IProgram GetProgram(Guid uniqueId)
        {
            return GetPrograms(true).FirstOrDefault(p => p.UniqueId == uniqueId);
        }

        public void SavePrograms(IEnumerable<IProgram> programs)
        {
            SavePrograms(programs, false);
        }

        public void SavePrograms(IEnumerable<IProgram> programs, bool asNew)
        {
            Connection.RunInTransaction(() =>
            {
                foreach (var program in programs)
                {
                    if (program.UniqueId == Guid.Empty) program.UniqueId = Guid.NewGuid();
                    program.LoadColorToColorData();
                    Store(program, typeof(ProgramEntity), program.Id, asNew);
                    if (program is ProgramEntity) _programs[program.Id] = program;
                }
            });
        }

        public void DeletePrograms(IEnumerable<int> ids)
        {
            var list = ids.ToList();
            Connection.RunInTransaction(() =>
            {
                foreach (var id in list)
                {
                    Connection.Delete<ProgramEntity>(id);
                    _programs.Remove(id);
                    Connection.Execute("DELETE FROM scene_programs WHERE program_id = ?", id);
                }
            });
            if (SelectedProgram != null && list.Contains(SelectedProgram.Id)) SelectedProgram = null;
            FreeNotUsedLayers();
        }

        public void DeleteAllPrograms()
        {
            Connection.DeleteAll<ProgramEntity>();
            _programs.Clear();
            SelectedProgram = null;
        }

        public static IProgram CreateClonedProgram(IProgram program, bool forEdit)
        {
            return ProgramFactory.CreateClonedProgram(program, forEdit);
        }

        public static void CloneProgramTo(IProgram source, IProgram result)
        {
            ProgramFactory.CloneTo(source, result);
        }

        public static void CloneProgramTo(IProgram source, IProgram result, bool forEdit)
        {
            ProgramFactory.CloneTo(source, result, forEdit);
        }

        public void SetNewProgram(IProgram program)
        {
            SetNewProgram(program, null);
        }

        public void SetNewProgram(IProgram program, IEnumerable<SceneTarget> sceneTargets)
        {
            _newProgram = new NewProgram { Program = program, SceneTargets = sceneTargets?.ToList() };
        }

        public NewProgram TakeNewProgram()
        {
            var result = _newProgram;
            _newProgram = null;
            return result;
        }

        public void SaveNewProgram(NewProgram newProgram)
        {
            newProgram.Program.IsTile = true; // placed on the grid: a tile (the scene page hands its new scene without the flag)
            SavePrograms(new[] { newProgram.Program });
            if (newProgram.SceneTargets != null) SaveScene(newProgram.Program, newProgram.SceneTargets);
        }

        public void UpdateTilePrograms(IProgram program)
        {
            foreach (var sceneProgram in GetScenePrograms().Where(s => s.UniqueId == program.UniqueId && s.IsTile))
            {
                CloneProgramTo(program, sceneProgram);
                UpdateSceneProgram(sceneProgram);
            }
        }

        public void SelectProgram()
        {
            SelectProgram(SelectedProgram ?? GetPrograms(false).FirstOrDefault());
        }

        public void SelectProgram(IProgram program)
        {
            SelectedProgram = program;
            _programForEditor = program;
        }

        public void SelectLastProgram(IProgram program)
        {
            SelectedProgram = null;
            _programForEditor = program;
        }

        public void SelectSceneFirstProgram(IProgram program)
        {
            SelectLastProgram(program);
        }

        public void SetProgramForEditor(IProgram program)
        {
            _programForEditor = program;
        }

        public IProgram TakeProgramForEditor()
        {
            return _programForEditor;
        }

        public void ResetEditorProgramIfNeeded()
        {
            if (SelectedProgram == null) _programForEditor = null;
        }

        public IEnumerable<ITileGridPage> GetProgramPages()
        {
            return Connection.Table<ProgramPage>().ToList().OrderBy(p => p.Position).Cast<ITileGridPage>().ToList();
        }

        public ITileGridPage GetProgramPage(int position)
        {
            return GetProgramPages().FirstOrDefault(p => p.Position == position);
        }

        public void InsertOrUpdateProgramPages(IEnumerable<ITileGridPage> pages)
        {
            InsertOrUpdateProgramPages(pages, false);
        }

        public void InsertOrUpdateProgramPages(IEnumerable<ITileGridPage> pages, bool asNew)
        {
            Connection.RunInTransaction(() =>
            {
                foreach (var page in pages)
                {
                    Store(page, typeof(ProgramPage), page.Id, asNew);
                }
            });
        }

        public void DeleteProgramPages(IEnumerable<int> ids)
        {
            foreach (var id in ids.ToList()) Connection.Delete<ProgramPage>(id);
        }

        public void DeleteAllProgramPages()
        {
            Connection.DeleteAll<ProgramPage>();
        }

        public void GenerateProgramPages()
        {
            var current = SelmerelPref.programs_current_page;
            var count = SelmerelPref.programs_page_count;
            GenerateProgramPages(GridConfiguration.SmallTiles, ref current, ref count);
        }

        public void GenerateProgramPages(bool smallTiles, ref int current, ref int count)
        {
            var pages = GetProgramPages().ToList();
            var programs = GetPrograms(false).ToList();
            var needed = Math.Max(1, smallTiles ? count * 2 : count);
            if (programs.Any()) needed = Math.Max(needed, programs.Max(p => TilePositionCalc.GetPage(p.Position)) + 1);
            if (pages.Any()) needed = Math.Max(needed, pages.Max(p => p.Position) + 1);
            var missing = Enumerable.Range(0, needed).Where(i => pages.All(p => p.Position != i))
                .Select(i => (ITileGridPage)new ProgramPage { Position = i, Name = "" }).ToList();
            InsertOrUpdateProgramPages(missing, false);
            count = smallTiles ? (needed + 1) / 2 : needed;
            current = Math.Max(0, Math.Min(current, count - 1));
        }

        private static T Loaded<T>(T program) where T : IProgram
        {
            program.LoadColorDataToColor();
            return program;
        }

        #endregion

        #region Last programs

        public IEnumerable<IProgram> GetLastPrograms()
        {
            return Connection.Table<LastProgramEntity>().ToList().Select(Loaded).Cast<IProgram>().ToList();
        }

        public IProgram GetExistingLastProgram(ITarget target)
        {
            if (target == null || target.LastProgram <= 0) return null;
            var program = Connection.Find<LastProgramEntity>(target.LastProgram);
            return program == null ? null : Loaded(program);
        }

        public void SaveLastProgram(IProgram program)
        {
            if (program.IsFlash) // a flash tile's program only overlays: its release sends the targets' last program back
                return;
            SaveLastProgram(program, null);
        }

        public void SaveLastProgram(IProgram program, IEnumerable<ITarget> targets)
        {
            var list = (targets ?? GetSelectedTargets()).Where(t => t != null).ToList();
            foreach (var target in list)
            {
                var lastProgram = new LastProgramEntity();
                ProgramFactory.CloneTo(program, lastProgram);
                lastProgram.LoadColorToColorData();
                if (target.LastProgram > 0 && Connection.Find<LastProgramEntity>(target.LastProgram) != null)
                {
                    lastProgram.Id = target.LastProgram;
                    Connection.Update(lastProgram);
                }
                else
                {
                    Connection.Insert(lastProgram);
                    target.LastProgram = lastProgram.Id;
                }
            }
            UpdateTargets(list, TargetUpdateType.LastProgram);
        }

        public void SaveLastProgram_Scene(IProgram program, IEnumerable<ITarget> targets, System.Text.StringBuilder log)
        {
            log?.Append("s1");
            SaveLastProgram(program, targets ?? Enumerable.Empty<ITarget>());
        }

        public void InsertLastPrograms(IEnumerable<LastProgramEntity> lastPrograms)
        {
            var list = lastPrograms.ToList();
            foreach (var program in list) program.LoadColorToColorData();
            Connection.InsertAll(list);
        }

        public void DeleteAllLastPrograms()
        {
            Connection.DeleteAll<LastProgramEntity>();
        }

        #endregion

        #region Scenes

        public IEnumerable<ISceneProgram> GetScenePrograms()
        {
            return Connection.Table<SceneProgram>().ToList().Select(Loaded).Cast<ISceneProgram>().ToList();
        }

        public IEnumerable<ISceneProgram> GetScenePrograms(IProgram program)
        {
            return GetScenePrograms().Where(s => s.ProgramId == program.Id).ToList();
        }

        public void AddSceneProgram(ISceneProgram sceneProgram)
        {
            sceneProgram.LoadColorToColorData();
            Connection.Insert(sceneProgram, typeof(SceneProgram));
        }

        public void UpdateSceneProgram(ISceneProgram sceneProgram)
        {
            sceneProgram.LoadColorToColorData();
            Connection.Update(sceneProgram, typeof(SceneProgram));
        }

        public void DeleteAllScenePrograms()
        {
            Connection.DeleteAll<SceneProgram>();
        }

        public void SaveScene(IProgram program, IEnumerable<SceneTarget> sceneTargets)
        {
            if (program.Id == 0) SavePrograms(new[] { program });
            Connection.Execute("DELETE FROM scene_programs WHERE program_id = ?", program.Id);
            foreach (var sceneTarget in sceneTargets)
            {
                var sceneProgram = new SceneProgram
                {
                    ProgramId = program.Id,
                    SetId = sceneTarget.Target.Id,
                    HasSubmaster = sceneTarget.HasSubmaster,
                    Submaster = sceneTarget.Target.Submaster
                };
                var lastProgram = GetExistingLastProgram(sceneTarget.Target);
                if (lastProgram != null) CloneProgramTo(lastProgram, sceneProgram);
                sceneProgram.IsTile = sceneTarget.LinkedTile;
                AddSceneProgram(sceneProgram);
            }
        }

        #endregion

        #region Layers

        private void LoadLayers()
        {
            _layers = Connection.Table<Layer>().ToList().ToDictionary(l => l.Id, l => (ILayer)l);
        }

        public ILayer GetLayer(int id)
        {
            lock (_lock)
            {
                if (!_layers.TryGetValue(id, out var layer))
                {
                    layer = new Layer { Id = id, State = LayerState.Free };
                    _layers[id] = layer;
                }
                return layer;
            }
        }

        public IEnumerable<ILayer> GetLayers()
        {
            return Enumerable.Range(0, LAYERS_COUNT).Select(GetLayer).ToList();
        }

        public IEnumerable<ILayer> GetNotFreeLayers()
        {
            return GetLayers().Where(l => l.State != LayerState.Free).ToList();
        }

        public IEnumerable<ILayer> GetProgramLayers(IProgram program)
        {
            return program.Layers.Select(GetLayer).ToList();
        }

        public void SaveLayers(IEnumerable<int> ids)
        {
            var layers = ids.Select(GetLayer).Cast<Layer>().ToList();
            Connection.RunInTransaction(() =>
            {
                foreach (var layer in layers) Connection.InsertOrReplace(layer);
            });
        }

        private ILayer TakeFreeLayer()
        {
            var layer = GetLayers().FirstOrDefault(l => l.State == LayerState.Free);
            if (layer == null) return null;
            layer.Reset();
            layer.State = LayerState.Added;
            return layer;
        }

        public ILayer AddProgramLayer(IProgram program)
        {
            var layer = TakeFreeLayer();
            if (layer == null) return null;
            program.Layers.Add(layer.Id);
            return layer;
        }

        public ILayer CopyProgramLayer(IProgram program, ILayer source)
        {
            var layer = TakeFreeLayer();
            if (layer == null) return null;
            var id = layer.Id;
            source.CloneTo(layer);
            layer.Id = id;
            layer.State = LayerState.Added;
            program.Layers.Add(id);
            return layer;
        }

        public void RemoveProgramLayer(IProgram program, ILayer layer)
        {
            program.Layers.Remove(layer.Id);
            FreeNotUsedLayers();
        }

        private HashSet<int> GetUsedLayerIds()
        {
            var used = new HashSet<int>();
            foreach (var program in GetPrograms(true)) used.UnionWith(program.Layers);
            foreach (var program in GetLastPrograms()) used.UnionWith(program.Layers);
            foreach (var program in GetScenePrograms()) used.UnionWith(program.Layers);
            if (_programForEditor != null) used.UnionWith(_programForEditor.Layers);
            return used;
        }

        public void FreeNotUsedLayers()
        {
            var used = GetUsedLayerIds();
            var freed = GetNotFreeLayers().Where(l => !used.Contains(l.Id)).ToList();
            foreach (var layer in freed)
            {
                layer.Reset();
                layer.State = LayerState.Free;
            }
            SaveLayers(freed.Select(l => l.Id));
        }

        public bool CanBeRestored(IEnumerable<ILayer> templates)
        {
            return GetLayers().Count(l => l.State == LayerState.Free) >= templates.Count();
        }

        public Dictionary<int, int> RestoreLayers(IEnumerable<ILayer> templates, bool overwrite)
        {
            var map = new Dictionary<int, int>();
            foreach (var template in templates)
            {
                var layer = overwrite ? GetLayer(template.Id) : TakeFreeLayer();
                if (layer == null) break;
                var id = layer.Id;
                template.CloneTo(layer);
                layer.Id = id;
                layer.State = LayerState.Added;
                map[template.Id] = id;
            }
            SaveLayers(map.Values);
            return map;
        }

        #endregion

        #region Colours

        public IEnumerable<IColor> GetFavoriteColors()
        {
            return Connection.Table<ColorEntity>().ToList().Cast<IColor>().ToList();
        }

        public IColor CreateFavoriteColor(string name, TrueColor color)
        {
            var entity = new ColorEntity { Name = name, ColorData = TrueColorFactory.ToColorData(color) };
            InsertFavoriteColor(entity);
            return entity;
        }

        public void InsertFavoriteColor(IColor color)
        {
            Connection.Insert(color, typeof(ColorEntity));
        }

        public void UpdateFavoriteColor(IColor color, string name, TrueColor trueColor)
        {
            color.Name = name;
            color.ColorData = TrueColorFactory.ToColorData(trueColor);
            Connection.Update(color, typeof(ColorEntity));
        }

        public void DeleteFavoriteColor(IColor color)
        {
            Connection.Delete<ColorEntity>(color.Id);
        }

        public void DeleteAllFavoriteColors()
        {
            Connection.DeleteAll<ColorEntity>();
        }

        #endregion
    }
}
