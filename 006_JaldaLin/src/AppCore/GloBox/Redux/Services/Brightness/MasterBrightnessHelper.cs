/*
 * Applies master, submaster and blackout changes to targets held by DataService and sends matching
 * BoxCommands through App.Current.Service. A null target stands for the master level, any other
 * target for its own submaster. A negative brightness skips the stored brightness and blackout
 * updates but still sets the flashing flags and sends the commands. The commands carry BRIGHTNESS
 * as "-1" or ALL_BRIGHTNESS with no value rather than the new number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Selmerel.Core;
using Xamarin.Essentials;

namespace JaldaLin
{
    public static class MasterBrightnessHelper
    {
        public static void ToggleBlackout()
        {
            var targets = DataService.Instance.GetSelectedTargetsForBrightness().ToList();
            if (!targets.Any())
            {
                return;
            }

            var count = targets.Count();
            var withBlackout = targets.Count(t => t.Blackout);
            // Majority rule: blackoutOn is true when at least half the targets are blacked out,
            // and every target then gets the opposite; 4 targets with 2 blacked out gives 4 < 4
            // false, so all clear, while 3 with 1 gives 2 < 3, so all black out.
            var blackoutOn = count > 0 && !(withBlackout * 2 < count);

            foreach (var target in targets)
            {
                target.Blackout = !blackoutOn;
            }

            DataService.Instance.UpdateTargets(targets);
            DataService.Instance.RefreshTargetObserver();

            var command = new BoxCommand();
            command.SetTargetList(targets);
            // One command covers all affected targets, with no value for the blackout parameter.
            command.AddParam(BoxProp.BLACKOUT, null);
            App.Current.Service.SendCommand(command, true, 0);
        }

        /// <summary>
        /// Null returns the group master from TargetsObserver.
        /// </summary>
        public static double GetMasterOrSubmaster(ITarget target)
        {
            if (target == null)
            {
                return TargetsObserver.CurrentMaster;
            }

            return target.Submaster;
        }

        public static void SetMasterOrSubMaster(ITarget target, float brightness, bool flashing = false)
        {
            if (target == null)
            {
                // group
                SetMaster(brightness, false, flashing);
                return;
            }

            // target
            SetSubMaster(target, brightness, flashing);
        }

        public static void SetMaster(float brightness, bool shortTimed = false, bool flashing = false)
        {
            // Targets come from the set list when only set targets are selected, otherwise from
            // the brightness selection.
            var isBrightness = brightness >= 0;
            var onlySetTargets = DataService.Instance.IsOnlySetTargetsSelected();
            IEnumerable<ITarget> targets;
            if (onlySetTargets)
            {
                targets = DataService.Instance.GetSetTargets();
            }
            else
            {
                targets = DataService.Instance.GetSelectedTargetsForBrightness2();
            }

            foreach (var target in targets)
            {
                target.FlashingMaster = flashing;
            }

            if (isBrightness)
            {
                foreach (var target in targets)
                {
                    target.Blackout = false;
                    // In set-target mode the master scales each submaster, so master 0.8 and
                    // submaster 0.5 give 0.4, and the master is saved to SelmerelPref; otherwise
                    // every target takes the value directly.
                    if (onlySetTargets)
                    {
                        target.Brightness = BrightnessConvert.MultiplyByDouble(
                            brightness,
                            target.Submaster);
                    }
                    else
                    {
                        target.Brightness = brightness;
                    }
                }

                DataService.Instance.UpdateTargets(targets);

                // settings prop
                if (onlySetTargets)
                {
                    SelmerelPref.MasterBrightness = brightness;
                }
            }

            // Set-target mode sends one command per target as a batch, or with TalkbackStatus
            // enabled a single ALL_BRIGHTNESS command flagged IsSetBrightnessCommand; other modes
            // send one command for all targets.
            if (onlySetTargets)
            {
                if (!TalkbackStatus.IsEnabled)
                {
                    var commands = new List<BoxCommand>();
                    foreach (var target in targets)
                    {
                        var command = new BoxCommand();
                        command.AddParam(BoxProp.BRIGHTNESS, "-1");
                        command.AddTarget(target);
                        command.ShortTimed = shortTimed;
                        commands.Add(command);
                    }

                    App.Current.Service.SendCommandsBatch(commands);
                }
                else
                {
                    var command = new BoxCommand();
                    command.IsSetBrightnessCommand = true;
                    command.SetTargetList(targets);
                    command.AddParam(BoxProp.ALL_BRIGHTNESS, null);
                    command.ShortTimed = shortTimed;
                    App.Current.Service.SendCommand(command, true, 0);
                }
            }
            else
            {
                var command = new BoxCommand();
                command.AddParam(BoxProp.BRIGHTNESS, "-1");
                command.SetTargetList(targets);
                command.ShortTimed = shortTimed;
                App.Current.Service.SendCommand(command, true, 0);
            }
        }

        private static void SetSubMaster(ITarget target, double brightness, bool flashing = false)
        {
            var command = SetSubMasterAndCreateCommand(target, brightness, flashing);
            App.Current.Service.SendCommand(command, true, 0);
        }

        /// <summary>
        /// Sets the target's stored values and returns an unsent high-speed command for callers to
        /// send or batch; SetSubMaster sends it at once. Brightness is the submaster scaled by
        /// TargetsObserver.MasterForSubmasters: 0.5 with a master of 0.6 gives 0.3.
        /// </summary>
        public static BoxCommand SetSubMasterAndCreateCommand(ITarget target, double brightness, bool flashing = false)
        {
            var isBrightness = brightness >= 0;
            target.FlashingSubMaster = flashing;

            if (isBrightness)
            {
                target.Brightness =
                    BrightnessConvert.MultiplyByDouble(
                        brightness,
                        TargetsObserver.MasterForSubmasters);
                target.Submaster = brightness;
                target.Blackout = false;

                DataService.Instance.UpdateTarget(target);
                DataService.Instance.RefreshTargetObserver();
            }

            var command = new BoxCommand();
            command.AddParam(BoxProp.BRIGHTNESS, "-1");
            command.AddTarget(target);
            command.IsHighSpeedCommand = true;
            return command;
        }
    }
}
