/*
 * Manages light sets: it allocates set addresses, creates solo targets, checks and clears the set
 * slots each light holds, and builds the commands that write a slot on a light. Each light carries
 * parallel slot arrays SetAddr, SetSize, SetPos and SetIsObsolete, read here at indexes 0 to 3; an
 * address of 0 marks an empty slot, and SetPrimary indexes the primary slot. Allocating an address
 * first detaches that address from all lights. The list-based methods pair lights with addresses
 * by position, so lists from CreateSoloTargets must be passed to CleanLights and
 * CreateSoloSetCommands in the same light order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

			// The target is stored in DataService as a size-1 set at its newly allocated address.
			DataService.Instance.AddSetTarget(target);

			return target;
		}

		public static List<int> CreateSoloTargets(IEnumerable<ILight> lights)
		{
			var addresses = new List<int>();
			foreach (var light in lights)
			{
				var target = CreateSoloTarget(light);
				// Addresses are returned in the order of the lights, so entry i belongs to the
				// i-th light.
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
			// Any set already at this address is detached from all lights and cleared in stored
			// data before the address is reused.
			DeleteSet(address);
			target.SetAddress = address;
		}

		public static void CleanLights(IEnumerable<ILight> lights, List<int> addresses)
		{
			int index = 0;
			foreach (var light in lights)
			{
				// addresses must have at least as many entries as there are lights, or the
				// indexing throws.
				var address = addresses[index++];
				CleanLights(new[] { light }, address);
			}
		}

		public static void CleanLights(IEnumerable<ILight> lights, int address)
		{
			foreach (var light in lights)
			{
				for (int i = 0; i < 4; i++)
				{
					// empty set
					if (light.SetAddr[i] == 0)
						continue;

					// A slot is cleared if its set no longer exists or it holds the address about
					// to be assigned; cleared slots are flagged obsolete.
					if (!IsSetExists(light.SetAddr[i]) || light.SetAddr[i] == address)
					{
						light.SetAddr[i] = 0;
						light.SetIsObsolete[i] = true;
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
			var emptyNotCount = 0;
			var fourSetsCount = 0;
			foreach (var light in lights)
			{
				// Counts lights whose primary slot is already occupied.
				if (light.SetAddr[light.SetPrimary] != 0)
				{
					emptyNotCount++;
				}
				if (light.SetAddr[0] != 0 &&
				    light.SetAddr[1] != 0 &&
				    light.SetAddr[2] != 0 &&
				    light.SetAddr[3] != 0)
				{
					fourSetsCount++;
				}
			}

			// Returns null when no light needs a warning; otherwise it returns a localized
			// multi-line message ending with a proceed prompt.
			if (fourSetsCount == 0 && emptyNotCount == 0)
			{
				return null;
			}

			StringBuilder sb = new StringBuilder();
			if (fourSetsCount > 0)
			{
				sb.AppendLine(Localization.Current.targets_edit_flow_max_4_sets);
				sb.AppendLine($"{fourSetsCount} {Localization.Current.targets_edit_flow_light_get_overwritten}");
			}
			if (emptyNotCount > 0)
			{
				sb.AppendLine($"{emptyNotCount} {Localization.Current.targets_edit_flow_primary_set_already_assigned}");
			}
			sb.AppendLine(Localization.Current.edit_flow_proceed);
			return sb.ToString();
		}

		#region CreateSetCommands

		public static List<BoxCommand> CreateSoloSetCommands(ILight light, int address)
		{
			// A solo set has size 1, with the light at position 0, which is encoded as 1.
			return CreateSetupSetsCommands(new[] {light}, address, 1);
		}

		public static List<BoxCommand> CreateSoloSetCommands(IEnumerable<ILight> lights, List<int> addresses)
		{
			var commands = new List<BoxCommand>();
			int index = 0;
			foreach (var light in lights)
			{
				int address = addresses[index++];
				var c = CreateSoloSetCommands(light, address);
				commands.AddRange(c);
			}

			return commands;
		}

		public static List<BoxCommand> CreateSetupSetsCommands(IEnumerable<ILight> lights, int address, int size)
		{
			var list = new List<BoxCommand>();
			int pos = 0;
			foreach (var light in lights)
			{
				// Positions count up from 0 in the order of the lights, and every command is
				// marked primary.
				BoxCommand command = CreateSetupSetsCommand(light, address, size, pos++, true);
				list.Add(command);
			}

			return list;
		}

		public static List<BoxCommand> CreateSetupSetsCommands(IEnumerable<ILight> lights, int address, int size, int pos)
		{
			var list = new List<BoxCommand>();
			foreach (var light in lights)
			{
				// Unlike the overload above, every light gets the same position.
				BoxCommand command = CreateSetupSetsCommand(light, address, size, pos, true);
				list.Add(command);
			}

			return list;
		}

		public static BoxCommand CreateSetupSetsCommand(ILight light, int address, int size, int pos, bool primary)
		{
			if (size == 0)
			{
				System.Diagnostics.Debugger.Break();
			}

			// The slot is the one already holding this address, else the first empty slot, else
			// slot 1 when the primary is slot 0 and slot 0 otherwise, so the primary slot is not
			// overwritten. For SetAddr [3,0,7,0], address 7 gives slot 2 and a new address gives
			// slot 1.
			var slot = GetSlot(light, address);
			if (slot < 0)
			{
				slot = GetSlot(light, 0);
				if (slot < 0)
				{
					slot = light.SetPrimary == 0 ? 1 : 0;
				}
			}
			// The chosen slot is no longer flagged obsolete.
			light.SetIsObsolete[slot] = false;

			return CreateSetupSetsCommand(light, slot, address, size, pos, primary);
		}

		public static BoxCommand CreateSetupSetsCommand(ILight light, int slot, int address, int size, int pos, bool primary)
		{
			var target = TargetFactory.Create(light.Uuid);

			var command = new BoxCommand();
			command.AddTarget(target);
			// Packed as hex fields: slot (2 digits), address (2), size (8), position plus one (8)
			// and primary flag (2); slot 1, address 5, size 3, pos 0, primary gives
			// 0105000000030000000101.
			string setupSets = $"{slot:X2}{address:X2}{size:X8}{pos + 1:X8}{(primary ? 1 : 0):X2}";
			command.AddParam(601, setupSets);
			command.AddParam(603, $"{(int) UserCmdAction.ModeSelmerel:X2}");
			return command;
		}
		#endregion

		private static void DeleteSet(int address)
		{
			// delete existing sets
			var command = new BoxCommand();
			command.AddTarget(TargetFactory.Create(TargetTypes.All));
			// The hex payload is the detach action in four digits followed by the address in two.
			command.AddParam(607, $"{(int) UserCmdAction.DetachSetOneNo:X4}{address:X2}");
			CoreService.Current.SendCommand(command);

			// reset light's addresses
			DataService.Instance.ResetLightsSetAddress(address);
		}

		public static async Task RemoveLightsFromSet(ILight light, int address)
		{
			int slot = GetSlot(light, address);
			if (slot < 0)
				return;

			var commands = new List<BoxCommand>();

			// Writes address 0, size 0 and position -1 (encoded as 0) into the slot with primary
			// off; a light that does not hold the address is skipped.
			var command = CreateSetupSetsCommand(light, slot, 0, 0, -1, false);
			commands.Add(command);
			await MultiUuidSenderAsync.SendCommands(commands);
		}

		public static async Task SetPrimarySet(ILight light, int address)
		{
			int slot = GetSlot(light, address);
			if (slot < 0)
				return;

			var commands = new List<BoxCommand>();
			var command = new BoxCommand();
			// Re-sends the slot's stored address, size and position with the primary flag set.
			command = CreateSetupSetsCommand(light, slot, light.SetAddr[slot], light.SetSize[slot], light.SetPos[slot], true);
			commands.Add(command);
			await MultiUuidSenderAsync.SendCommands(commands);
		}

		public static int GetSlot(ILight light, int address)
		{
			var list = light.SetAddr;
			// Array.IndexOf gives the first matching slot, or -1 when the address is absent;
			// address 0 finds the first empty slot.
			var slot = Array.IndexOf(list, address);
			return slot;
		}
	}
}
