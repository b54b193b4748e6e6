/*
 * Syncs this collection with a light list in place rather than rebuilding it. Entries whose light
 * is gone are removed, and new lights get a view model from creator. Surviving entries get Update,
 * and the order is then made to follow the input list. Keeping existing entries preserves their
 * state across refreshes.
 */
using System;
using System.Linq;
using JalreZo;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace JaldaLin
{
    public class LightViewModelObservableCollection : ObservableCollection<LightCellViewModelBase>
    {
        public void UpdateFromLights(IEnumerable<ILight> lights, Func<ILight, LightCellViewModelBase> creator)
        {
            var toDelete = new List<LightCellViewModelBase>();
            var existing = new List<LightCellViewModelBase>();
            var toAdd = new List<LightCellViewModelBase>();

            //uuid list used for sorting
            var uuids = new List<long>();

            //delete removed lights
            //use existing to update lights
            foreach (var lvm in this)
            {
                // Entries are matched by light object, through Contains here and == below, not by
                // Uuid.
                if (!lights.Contains(lvm.Light))
                {
                    toDelete.Add(lvm);
                }
                else
                {
                    existing.Add(lvm);
                }
            }

            //add new lights
            foreach (var light in lights)
            {
                if (this.FirstOrDefault(lvm => lvm.Light == light) == null)
                {
                    toAdd.Add(creator(light));
                }

                // The uuid list records input order, and each entry's sort key is its uuid's
                // index. Lights [B, A] give B key 0 and A key 1. With duplicate uuids, IndexOf
                // returns the first match.
                uuids.Add(light.Uuid);
            }

            //remove
            foreach (var lvm in toDelete)
            {
                this.Remove(lvm);
            }

            //add
            foreach (var lvm in toAdd)
            {
                this.Add(lvm);
            }

            //update
            foreach (var lvm in existing)
            {
                lvm.Update();
            }

            //sort
            if (!this.OrderBy(lvm => uuids.IndexOf(lvm.Light.Uuid)).SequenceEqual(this))
            {
                this.Sort(lvm => uuids.IndexOf(lvm.Light.Uuid));
            }
        }
    }
}
