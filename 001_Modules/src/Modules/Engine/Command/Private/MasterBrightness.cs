/*
 * Changes master and submaster brightness in two steps. MasterBrightnessHelper first updates the
 * stored state through MasterBrightnessPref, which returns the targets concerned.
 * MasterBrightnessCommander then builds BoxCommands for those targets and sends them through
 * CoreService. A null target stands for the master, and any other target stands for its own
 * submaster.
 */
using System.Collections.Generic;

namespace JaldaLin
{
	public static class MasterBrightnessCommander
	{
		public static void ToggleBlackout(IEnumerable<ITarget> targets)
		{
			// A null list sends nothing.
			if (targets == null)
			{
				return;
			}

			var command = new BoxCommand();
			command.SetTargetList(targets);
			command.AddParam(10003);
			CoreService.Current.SendCommand(command);
		}

		public static void SetMaster(IEnumerable<ITarget> targets, bool shortTimed = false)
		{
			// There are three paths. With only set targets selected and talkbackplus off, one
			// command per target goes out as a batch. With talkbackplus on, a single command
			// flagged IsSetBrightnessCommand covers all targets. Otherwise a single command with
			// param 10000 covers all targets.
			if (DataService.Instance.IsOnlySetTargetsSelected())
			{
				if (!SelmerelPref.talkbackplus)
				{
					var commands = new List<BoxCommand>();
					foreach (var target in targets)
					{
						var command = new BoxCommand();
						command.AddParam(10000, "-1");
						command.AddTarget(target);
						command.ShortTimed = shortTimed;
						commands.Add(command);
					}

					CoreService.Current.SendCommandsBatch(commands);
				}
				else
				{
					var t = new BoxCommand();
					t.IsSetBrightnessCommand = true;
					t.SetTargetList(targets);
					t.AddParam(10004);
					t.ShortTimed = shortTimed;
					CoreService.Current.SendCommand(t);
				}
			}
			else
			{
				var command = new BoxCommand();
				command.AddParam(10000, "-1");
				command.SetTargetList(targets);
				command.ShortTimed = shortTimed;
				CoreService.Current.SendCommand(command);
			}
		}

		public static BoxCommand SubMasterCreateCommand(ITarget target)
		{
			var command = new BoxCommand();
			command.AddParam(10000, "-1");
			command.AddTarget(target);
			// Submaster commands are flagged IsHighSpeedCommand, unlike the master ones.
			command.IsHighSpeedCommand = true;
			return command;
		}
	}

	public static class MasterBrightnessHelper
	{
		public static void ToggleBlackout()
		{
			var targets = MasterBrightnessPref.ToggleBlackout();
			MasterBrightnessCommander.ToggleBlackout(targets);
		}

		public static double GetMasterOrSubmaster(ITarget target)
		{
			if (target == null)
			{
				// A null target reads the master value from TargetsObserver instead of a
				// submaster.
				return TargetsObserver.CurrentMaster;
			}
			else
			{
				return target.Submaster;
			}
		}

		public static void SetMasterOrSubMaster(ITarget target, float brightness, bool flashing = false)
		{
			if (target == null)
			{
				SetMaster(brightness, flashing);
			}
			else
			{
				SetSubMaster(target, brightness, flashing);
			}
		}

		public static void SetMaster(float brightness, bool flashing)
		{
			// flashing only reaches the stored state, and this overload sends with shortTimed left
			// false.
			var targets = MasterBrightnessPref.SetMaster(brightness, flashing);
			MasterBrightnessCommander.SetMaster(targets);
		}

		public static void SetMaster(float brightness, bool shortTimed, bool flashing)
		{
			var targets = MasterBrightnessPref.SetMaster(brightness, flashing);
			MasterBrightnessCommander.SetMaster(targets, shortTimed);
		}

		static void SetSubMaster(ITarget target, double brightness, bool flashing = false)
		{
			MasterBrightnessPref.SetSubMaster(target, brightness, flashing);
			var cmd = MasterBrightnessCommander.SubMasterCreateCommand(target);
			CoreService.Current.SendCommand(cmd);
		}
	}
}
