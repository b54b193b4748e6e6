/*
 * Builds rename requests for lights and runs them through a progress popup. LightChangeNameItem
 * records the old and new name and whether the rename is temporary, which needs firmware 5.10.2 or
 * newer. CreateMacroChangeNameItems produces a numbered series of such items.
 * LightChangeNameHelper.Run shows LightChangeNameProgressPopup for the items and turns its result
 * into a bool, showing a failure alert when the result is not OK.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace JaldaLin
{
    public class LightChangeNameItem
    {
        public LightChangeNameItem(ILight light, string name, bool isTemporaryName, bool locked, long masterPin)
        {
            Light = light;
            Name = name;
            IsTemporaryName = isTemporaryName;
            Locked = locked;
            MasterPin = masterPin;
            // A permanent name is always enabled, and a temporary name is enabled only on
            // supporting firmware. A disabled item shows the firmware message in place of the
            // requested name.
            IsEnabled = !IsTemporaryName || TempNameSupported(light);
            Name = IsEnabled ? name : LocalizationTodo.TODO("firmware too old");
            OldName = Light.Name;
        }

        public override string ToString()
        {
            return $"Name:{Name}, MasterPin:{MasterPin}, Locked:{Locked}, IsTemporaryName:{IsTemporaryName}, OldName:{OldName}, IsEnabled:{IsEnabled}";
        }

        public ILight Light { get; }
        public bool IsTemporaryName { get; }
        public bool Locked { get; }
        public long MasterPin { get; }
        public bool IsEnabled { get; }
        public string Name { get; }
        public string OldName { get; }

        public static bool TempNameSupported(ILight light)
        {
            // Example: a build number that maps to 5.10.2 Final compares equal (0) and is
            // supported, while any older version compares below 0 and is not.
            return FirmwareVersion.CreateFromVersionNumber(light.FirmwareVersionBuildNumber).CompareTo(_supportedVersion) >= 0;
        }

        /// <summary>
        /// Names are consecutive numbers: start 10 and increment 5 give "10", "15" and "20" for
        /// three lights. An empty sequence yields an empty list. A light whose name is locked gets
        /// a temporary name.
        /// </summary>
        public static IEnumerable<LightChangeNameItem> CreateMacroChangeNameItems(IEnumerable<ILight> lights, int start, int increment)
        {
            List<LightChangeNameItem> items = new List<LightChangeNameItem>();
            int nameInt = start;
            foreach (ILight l in lights)
            {
                string name = $"{nameInt}";
                bool isLocked = l.NameIsLocked;
                LightChangeNameItem item = new LightChangeNameItem(l, name, isLocked, false, 0);
                items.Add(item);
                nameInt += increment;
            }

            return items;
        }

        private static readonly FirmwareVersion _supportedVersion = new FirmwareVersion(5, 10, 2, VersionType.Final);
    }

    public static class LightChangeNameHelper
    {
        public static Task<bool> Run(ILight light, string name)
        {
            // The light's lock state is passed as isTemporaryName, so a locked light gets a
            // temporary name.
            bool tempNameEnabled = light.NameIsLocked;
            LightChangeNameItem item = new LightChangeNameItem(light, name, tempNameEnabled, false, 0);
            return Run(new List<LightChangeNameItem>{item});
        }

        public static async Task<bool> Run(IEnumerable<LightChangeNameItem> items, bool macro = false)
        {
            // With no enabled item, which includes an empty list, no popup is shown and the call
            // counts as success.
            if (!items.Any(i => i.IsEnabled))
            {
                return true;
            }

            LightChangeNameProgressPopup popup = new LightChangeNameProgressPopup(items, macro);
            PopupResult result = await popup.Show(App.CurrentPage);
            bool success = result == PopupResult.OK;
            if (!success)
            {
                await App.CurrentPage.DisplayAlert(Localization.Current.general_failed);
            }

            return success;
        }
    }
}
