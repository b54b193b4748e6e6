/*
 * Describes one planned rename: the light, the target name, whether the name is a fixture number,
 * a lock flag and a master PIN. OldName records the light's name when the item is built. An item
 * is disabled when a fixture number is requested but the light's firmware is older than 5.10.2
 * Release. The static factories produce one item per light with names counting up from a start
 * value.
 */
using System;
using System.Collections.Generic;
using Selmerel.Core;
using CoreBluetoothLE;

namespace JaldaLin
{
    public class LightChangeNameItem
    {
        public ILight Light { get; }
        public bool IsFixtureNumber { get; }
        public bool Locked { get; }
        public long MasterPin { get; }
        public bool IsEnabled { get; }
        public string Name { get; }
        public string OldName { get; }

        static readonly FirmwareVersion _supportedVersion = new FirmwareVersion(5, 10, 2, VersionType.Release);

        public LightChangeNameItem(ILight light, string name, bool isFixtureNumber, bool locked, long masterPin)
        {
            Light = light;
            Name = name;
            IsFixtureNumber = isFixtureNumber;
            Locked = locked;
            MasterPin = masterPin;
            // Plain renames are always enabled; only fixture-number renames depend on the firmware
            // check.
            IsEnabled = IsFixtureNumber == false || FixtureNumberSupported(light);
            // A disabled item shows the "firmware too old" text in place of the requested name, so
            // the preview explains why that light is skipped.
            Name = IsEnabled ? name : Localization.Current.todo_firmware_too_old;
            OldName = Light.Name;
        }

        public static bool FixtureNumberSupported(ILight light)
        {
            var version = FirmwareVersion.CreateFromVersionNumber(light.FirmwareVersionBuildNumber);
            // The light's build number is parsed into a version and compared; a version exactly
            // equal to 5.10.2 Release counts as supported.
            return version.CompareTo(_supportedVersion) >= 0;
        }

        public override string ToString()
        {
            return $"light.Name:{Light.Name}, Light.NameIsLocked:{Light.NameIsLocked}, Name:{Name}, MasterPin:{MasterPin}, Locked:{Locked}, IsFixtureNumber:{IsFixtureNumber}, OldName:{OldName}, IsEnabled:{IsEnabled}";
        }

        public static IEnumerable<LightChangeNameItem> CreateFixtureNumberAssistantItems(IEnumerable<ILight> lights, int start, int increment)
        {
            var items = new List<LightChangeNameItem>();
            var name = start;

            foreach (var light in lights)
            {
                var text = $"{name}";
                var item = new LightChangeNameItem(light, text, true, true, 0);
                items.Add(item);
                // Each light takes the current number, then the counter moves on; start 100 with
                // increment 10 gives 100, 110, 120 in the order the lights are enumerated.
                name += increment;
            }

            return items;
        }

        // Macro rename: each light gets the next number as its name and keeps its name lock.
        public static IEnumerable<LightChangeNameItem> CreateMacroChangeNameItems(IEnumerable<ILight> lights, int start, int increment)
        {
            var items = new List<LightChangeNameItem>();
            var name = start;
            foreach (var light in lights)
            {
                items.Add(new LightChangeNameItem(light, $"{name}", light.NameIsLocked, false, 0));
                name += increment;
            }
            return items;
        }
    }
}
