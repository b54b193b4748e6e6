using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

namespace JaldaLin
{
    public static class SetHelper
    {
        public static ITarget CreateSoloTarget(ILight light)
        {
            var target = CreateForAdd();
            target.Name = light.Name;
            target.SetSize = 1;
            target.ProdId = light.ProdId;
            target.LightUuid = light.Uuid;

            DataService.Instance.AddSetTarget(target);

            return target;
        }

        public static List<int> CreateSoloTargets(IEnumerable<ILight> lights)
        {
            var addresses = new List<int>();
            foreach (var l in lights)
            {
                var target = CreateSoloTarget(l);
                addresses.Add(target.SetAddress);
            }
            return addresses;
        }

        public static ITarget CreateForAdd()
        {
            var target = TargetFactory.Create();
            SetNextFreeAddress(target);
            return target;
        }

        public static void SetNextFreeAddress(ITarget target)
        {
            var address = DataService.Instance.GetAddressForNewSet();
            DeleteSet(address);
            target.SetAddress = address;
        }

        public static void CleanLights(IEnumerable<ILight> lights, List<int> addresses)
        {
            var i = 0;
            foreach (var l in lights)
            {
                var t = new[] {l};
                var a = addresses[i++];
                CleanLights(t, a);
            }
        }

        public static void CleanLights(IEnumerable<ILight> lights, int address)
        {
            foreach (var l in lights)
            {
                for (var i = 0; i < 4; i++)
                {
                    if (l.SetAddr[i] == 0) continue;
                    var toRemove = !IsSetExists(l.SetAddr[i]);
                    if (!toRemove)
                    {
                        toRemove = l.SetAddr[i] == address;
                    }
                    if (toRemove)
                    {
                        l.SetAddr[i] = 0;
                        l.SetIsObsolete[i] = true;
                    }
                }
            }
        }

        private static bool IsSetExists(int address)
        {
            return DataService.Instance.IsSetExists(address);
        }

        public static string CheckLights(IEnumerable<ILight> lights)
        {
            int counter = 0, counter4 = 0;
            foreach (var l in lights)
            {
                if (l.SetAddr[l.SetPrimary] != 0)
                {
                    counter++;
                }
                if (l.SetAddr[0] != 0 &&
                    l.SetAddr[1] != 0 &&
                    l.SetAddr[2] != 0 &&
                    l.SetAddr[3] != 0)
                {
                    counter4++;
                }
            }

            if (counter4 == 0 && counter == 0)
            {
                return null;
            }

            var sb = new StringBuilder();
            if (counter4 > 0)
            {
                sb.AppendLine(Localization.Current.targets_edit_flow_max_4_sets);
                sb.AppendLine(counter4 + " " + Localization.Current.targets_edit_flow_light_get_overwritten);
            }
            if (counter > 0)
            {
                sb.AppendLine(counter + " " + Localization.Current.targets_edit_flow_primary_set_already_assigned);
            }
            sb.AppendLine(Localization.Current.edit_flow_proceed);

            return sb.ToString();
        }

        public static List<BoxCommand> CreateSoloSetCommands(ILight light, int address)
        {
            return CreateSetupSetsCommands(new[] {light}, address, 1, 0);
        }

        public static List<BoxCommand> CreateSoloSetCommands(IEnumerable<ILight> lights, List<int> addresses)
        {
            var commands = new List<BoxCommand>();
            var i = 0;
            foreach (var l in lights)
            {
                var a = addresses[i++];
                var cs = CreateSoloSetCommands(l, a);
                commands.AddRange(cs);
            }
            return commands;
        }

        public static List<BoxCommand> CreateSetupSetsCommands(IEnumerable<ILight> lights, int address, int size)
        {
            var commands = new List<BoxCommand>();

            var i = 0;
            foreach (var l in lights)
            {
                var c = CreateSetupSetsCommand(l, address, size, i++, true);
                commands.Add(c);
            }

            return commands;
        }

        public static List<BoxCommand> CreateSetupSetsCommands(IEnumerable<ILight> lights, int address, int size, int pos)
        {
            var commands = new List<BoxCommand>();

            foreach (var l in lights)
            {
                var c = CreateSetupSetsCommand(l, address, size, pos, true);
                commands.Add(c);
            }

            return commands;
        }

        public static BoxCommand CreateSetupSetsCommand(ILight light, int address, int size, int pos, bool primary)
        {
            if (size == 0)
            {
                Debugger.Break();
            }

            var slot = GetSlot(light, address);
            if (slot < 0)
            {
                slot = GetSlot(light, 0);
                if (slot < 0)
                {
                    slot = light.SetPrimary == 0 ? 1 : 0;
                }
            }

            light.SetIsObsolete[slot] = false;
            return CreateSetupSetsCommand(light, slot, address, size, pos, primary);
        }

        public static BoxCommand CreateSetupSetsCommand(ILight light, int slot, int address, int size, int pos, bool primary)
        {
            var target = TargetFactory.Create(light.Uuid);
            var c = new BoxCommand();
            c.AddTarget(target);
            var value = string.Format("{0:X2}{1:X2}{2:X8}{3:X8}{4:X2}", slot, address, size, pos + 1,
                                      primary ? 1 : 0);

            c.AddParam(601, value);
            c.AddParam(603, string.Format("{0:X2}", 13));
            return c;
        }

        static void DeleteSet(int address)
        {
            var c = new BoxCommand();
            c.AddTarget(TargetFactory.Create(TargetTypes.TargetBroadcast, 0));
            c.AddParam(607, string.Format("{0:X4}{1:X2}", 0x8C9A, address));
            App.Current.Service.SendCommand(c, true, 0, false);
            DataService.Instance.ResetLightsSetAddress(address);
        }

        public static async Task RemoveLightsFromSet(ILight light, int address)
        {
            var slot = GetSlot(light, address);
            if (slot < 0)
            {
                return;
            }

            var cs = new List<BoxCommand>();
            var c = CreateSetupSetsCommand(light, slot, 0, 0, -1, false);
            cs.Add(c);

            await MultiUuidSenderAsync.SendCommands(cs);
        }

        public static async Task SetPrimarySet(ILight light, int address)
        {
            var slot = GetSlot(light, address);
            if (slot < 0)
            {
                return;
            }

            var cs = new List<BoxCommand>();
            var c = new BoxCommand();
            c = CreateSetupSetsCommand(light, slot, light.SetAddr[slot], light.SetSize[slot], light.SetPos[slot], true);
            cs.Add(c);

            await MultiUuidSenderAsync.SendCommands(cs);
        }

        public static int GetSlot(ILight light, int address)
        {
            return System.Array.IndexOf(light.SetAddr, address);
        }
    }
}
