/*
 * Reconciles the collection with a list of lights. It removes view models whose light is gone,
 * appends new ones from creator, calls Update on those that remain, and finally reorders by the
 * list's Uuid order if needed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JaldaLin
{
	public class LightViewModelObservableCollection : ObservableCollection<LightCellViewModelBase>
	{
        public void UpdateFromLights(IEnumerable<ILight> lights, Func<ILight, LightCellViewModelBase> creator)
        {
            var lightsToRemove = new List<LightCellViewModelBase>();
            var lightsToUpdate = new List<LightCellViewModelBase>();
            var lightsToAdd = new List<LightCellViewModelBase>();
            var uuids = new List<long>();

            foreach (var lvm in this)
            {
                if (!lights.Contains(lvm.Light))
                {
                    lightsToRemove.Add(lvm);
                    continue;
                }
                lightsToUpdate.Add(lvm);
            }
            foreach (var light in lights)
            {
                var vm = this.FirstOrDefault(lvm => lvm.Light == light);
                if (vm == null)
                {
                    // New view models are not passed to Update here, so creator must return ready
                    // ones.
                    lightsToAdd.Add(creator(light));
                }
                uuids.Add(light.Uuid);
            }
            foreach (var lvm in lightsToRemove)
            {
                Remove(lvm);
            }
            foreach (var lvm in lightsToAdd)
            {
                Add(lvm);
            }
            foreach (var lvm in lightsToUpdate)
            {
                lvm.Update();
            }

            // e.g. items [A,B] with lights [B,C] remove A and append C, giving [B,C] with no sort;
            // lights [B,A] cause no add or remove but sort to [B,A].
            if (!this.OrderBy(lvm => uuids.IndexOf(lvm.Light.Uuid)).SequenceEqual(this))
            {
                this.Sort(lvm => uuids.IndexOf(lvm.Light.Uuid));
            }
        }
	}
}
