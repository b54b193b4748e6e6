using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JaldaLin
{
    /// <summary>
    /// The lights part of DataService: the lights heard from the bridge, kept in memory and in the "lights" table.
    /// </summary>
    public partial class DataService
    {
        private void LoadLights()
        {
            lock (_lock)
            {
                _lights = Connection.Table<LightEntity>().ToList().Cast<ILight>().ToList();
            }
            RefreshLightsVmCollection();
        }

        private void SaveLights(IEnumerable<ILight> lights)
        {
            var list = lights.ToList();
            Connection.RunInTransaction(() =>
            {
                foreach (var light in list) Store(light, typeof(LightEntity), light.Id, false);
            });
        }

        private List<ILight> LightsSnapshot()
        {
            lock (_lock)
            {
                return _lights.ToList();
            }
        }

        public IEnumerable<ILight> GetLights()
        {
            return LightsSnapshot();
        }

        public IEnumerable<ILight> FindLights(Func<ILight, bool> predicate)
        {
            return LightsSnapshot().Where(predicate).ToList();
        }

        public IEnumerable<ILight> GetFilteredAndSortedLights()
        {
            return LightFilter.SortAndFilterLights(LightFilter, LightsSnapshot()).ToList();
        }

        public void AddLights(IEnumerable<ILight> lights)
        {
            var list = lights.ToList();
            lock (_lock)
            {
                _lights.RemoveAll(l => list.Any(n => n.Uuid == l.Uuid));
                _lights.AddRange(list);
            }
            Connection.RunInTransaction(() =>
            {
                foreach (var light in list)
                {
                    Connection.Execute("DELETE FROM lights WHERE Uuid = ?", light.Uuid);
                    Connection.Insert(light, typeof(LightEntity));
                }
            });
            RefreshLightsVmCollection();
        }

        public void DeleteLights(IEnumerable<long> uuids)
        {
            var list = uuids.ToList();
            lock (_lock)
            {
                _lights.RemoveAll(l => list.Contains(l.Uuid));
            }
            foreach (var uuid in list) Connection.Execute("DELETE FROM lights WHERE Uuid = ?", uuid);
            RefreshLightsVmCollection();
        }

        public void DeleteAllLights()
        {
            lock (_lock)
            {
                _lights.Clear();
            }
            Connection.DeleteAll<LightEntity>();
            RefreshLightsVmCollection();
        }

        private void UpdateLights(Func<ILight, bool> predicate, Action<ILight> change)
        {
            var changed = FindLights(predicate).ToList();
            foreach (var light in changed) change(light);
            SaveLights(changed);
            foreach (var vm in LightsVmCollection.Where(vm => changed.Contains(vm.Light))) vm.Refresh();
        }

        public void UpdateLightStandby(long uuid, bool standby)
        {
            UpdateLights(l => l.Uuid == uuid, l => l.IsStandby = standby);
        }

        public void UpdateLightsDmxStrobe(IEnumerable<long> uuids, DmxStrobe strobe)
        {
            var list = uuids.ToList();
            UpdateLights(l => list.Contains(l.Uuid), l => l.DmxStrobe = strobe);
        }

        private static bool IsProduct(ILight light, ProductKey key)
        {
            return light.ProdId == key.ProdId && light.HwRev == key.HwRev;
        }

        public void SetLightsRebooted(ProductKey key)
        {
            var now = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            UpdateLights(l => IsProduct(l, key), l =>
            {
                l.RebootedAt = now;
                l.IsUpdateAvailable = false;
            });
        }

        public void SetLightsIsUpdateAvailable(ProductKey key, bool available)
        {
            UpdateLights(l => IsProduct(l, key), l => l.IsUpdateAvailable = available);
        }

        public bool CheckIfLightsRebooting(ProductKey key)
        {
            return FindLights(l => IsProduct(l, key) && l.RebootedAt > 0 && l.UpdatedAt < l.RebootedAt).Any();
        }

        public int GetProductInfoCountToReset(ProductKey key)
        {
            return FindLights(l => IsProduct(l, key)).Count();
        }

        public bool AreAllLightsSupportLayers()
        {
            return LightsSnapshot().All(l => l.CheckFirmwareVersion(5, 12, 0));
        }

        public IEnumerable<ILight> GetLightsWithoutCurrentBridge()
        {
            return FindLights(l => true); // every paired light, whichever bridge they were seen through
        }

        public void IncreaseLightsRetries()
        {
            UpdateLights(l => true, l => l.Retries++);
        }

        public void IncreaseLightsRetries(Dictionary<long, int> retries)
        {
            UpdateLights(l => retries.ContainsKey(l.Uuid), l => l.Retries = retries[l.Uuid] + 1);
        }

        public void SetLightsRetries(Dictionary<long, int> retries)
        {
            UpdateLights(l => retries.ContainsKey(l.Uuid), l => l.Retries = retries[l.Uuid]);
        }

        public void Lights_RetriesToUpdatedAt()
        {
            UpdateLights(l => l.Retries > 0, l =>
            {
                l.Retries = 0;
                l.UpdatedAt = 0;
            });
        }

        public void SetLightsUpdateNowForOne()
        {
            var next = LightsSnapshot().OrderBy(l => l.UpdatedAt).ThenByDescending(l => l.Retries).FirstOrDefault();
            UpdateLights(l => true, l => l.UpdateNow = l == next ? 1 : 0);
        }

        public void LightObserver_ProcessLights()
        {
            SaveLights(LightsSnapshot());
            RefreshLightsVmCollection();
        }

        public void OnControllerConnected()
        {
            UpdateLights(l => true, l =>
            {
                l.Retries = 0;
                l.UpdatedAt = 0;
            });
        }

        public void OnControllerDisconnected()
        {
            SaveLights(LightsSnapshot());
        }

        public static int GetLightSetIndex(ILight light, int setAddress)
        {
            for (int i = 0; i < 4; i++)
            {
                if (light.SetAddr[i] == setAddress && light.SetSize[i] > 0) return i;
            }
            return -1;
        }

        public IEnumerable<ILight> GetLightsForTarget(ITarget target, int position)
        {
            return FindLights(l =>
            {
                var index = GetLightSetIndex(l, target.SetAddress);
                return index >= 0 && l.SetPos[index] == position;
            });
        }

        public bool AnyLightsForTarget(ITarget target)
        {
            return FindLights(l => GetLightSetIndex(l, target.SetAddress) >= 0).Any();
        }

        public void ResetLightsSetAddress(int address)
        {
            UpdateLights(l => l.SetIsLightIn(address), l => l.SetResetAddress(address));
        }

        public string GetSetNamesString(ILight light)
        {
            var names = GetSetTargets().Where(t => GetLightSetIndex(light, t.SetAddress) >= 0).Select(t => t.Name);
            return string.Join(", ", names);
        }

        private void RefreshLightsVmCollection()
        {
            var lights = GetFilteredAndSortedLights().ToList();
            var vms = lights.Select(l => LightsVmCollection.FirstOrDefault(vm => vm.Light == l) ?? new LightVM(l)).ToList();
            foreach (var vm in vms) vm.Refresh();
            LightsVmCollection.Clear();
            vms.ForEach(LightsVmCollection.Add);
        }

        public void SortLightsVmCollection()
        {
            RefreshLightsVmCollection();
        }
    }
}
