/*
 * Builds BoxCommand messages for light settings such as DMX options, fan and battery modes,
 * standby, reset and alarms, and sends them to the lights named by a uuid argument. Each public
 * method fills a fresh command with a numeric parameter id and a value, then hands it to Send.
 * Send normalises the uuid argument through Cast and passes the resulting uuid sequence to
 * CoreService.Current.SendCommandForLights. SendFanModeToAll instead targets all lights, stops the
 * current transmission and sends through SendCommand. No state is kept between calls.
 */
using System.Collections.Generic;
using System.Diagnostics;

// ReSharper disable once CheckNamespace
namespace JaldaLin
{
    public static class LightCommandSender
    {
        public static void Pwm(object uuids, PwmData data)
        {
            BoxCommand command = AntiFlickerSender.CreateCommand(data);
            Send(uuids, command);
        }

        public static void CrmxUnpair(object uuids)
        {
            var command = new BoxCommand();
            // Parameter 811 is added with no value, so the id alone is the request; ResetBluetooth
            // and Reset follow the same pattern with 813 and 810.
            command.AddParam(811);
            Send(uuids, command);
        }

        public static void TurnBy180(object uuids, bool toggled)
        {
            var command = new BoxCommand();
            // Booleans go out as 1 or 0, as in Fresnel_DmxFan.
            command.AddParam(26, toggled ? 1 : 0);
            Send(uuids, command);
        }

        public static void Fresnel_BatteryPriority(object uuids, intext_batt_mode_e value)
        {
            var command = new BoxCommand();
            command.AddParam(25, (int) value);
            Send(uuids, command);
        }

        public static void Fresnel_FanMode(object uuids, fan_ctrl_mode_e value)
        {
            var command = new BoxCommand();
            command.AddParam(27, (int) value);
            Send(uuids, command);
        }

        public static void Fresnel_DmxFan(object uuids, bool value)
        {
            var command = new BoxCommand();
            command.AddParam(28, value ? 1 : 0);
            Send(uuids, command);
        }

        public static void EnableBlueModeByIR(object uuids, bool value)
        {
            var command = new BoxCommand();
            // Unlike the other boolean setters, true and false map to two distinct fixed codes
            // instead of 1 and 0.
            command.AddParam(14002, value ? 1654261 : 1191698);
            Send(uuids, command);
        }

        public static void SendFanModeToAll(fan_ctrl_mode_e mode)
        {
            var command = new BoxCommand();
            command.AddTarget(TargetFactory.Create(TargetTypes.All));
            command.AddParam(27, (int) mode);
            // StopTransmit is called before SendCommand, the same order PowerSchemeSender uses.
            CoreService.Current.StopTransmit();
            CoreService.Current.SendCommand(command);
        }

        public static void ResetBluetooth(object uuids)
        {
            var command = new BoxCommand();
            command.AddParam(813);

            Send(uuids, command);
        }

        public static void Reset(object uuids)
        {
            var command = new BoxCommand();
            command.AddParam(810);
            Send(uuids, command);

            // After the reset request is sent, the layers broadcast is scheduled to start
            // automatically one minute later.
            LayersBroadcastStarter.StartAutomaticAfterOneMinute();
        }

        public static void LedRuntime(object uuids, int runtime)
        {
            var command = new BoxCommand();
            // The runtime is scaled by 32768 before sending, so a runtime of 3 goes out as 98304.
            command.AddParam(2061, runtime * 32768);
            Send(uuids, command);
        }

        public static void TheftAlarm(object uuids, int arm)
        {
            var command = AlarmHelper.CreateTheftAlarmCommand(arm);
			Send(uuids, command);
        }

        public static void Standby(object uuids, int valueCode)
        {
            var command = new BoxCommand();
            command.AddParam(38, valueCode);
            Send(uuids, command);
        }

        public static void Power(object uuids)
        {
            var command = new BoxCommand();
            command.AddParam(705, 43638);
            Send(uuids, command);
        }

        public static void DmxInputSelect(object uuids, int mode)
        {
            var command = new BoxCommand();
            command.AddParam(39, mode);
            Send(uuids, command);
        }

        public static void DmxFailure(object uuids, DmxFailure failureValue)
        {
            var command = new BoxCommand();
            command.AddParam(46, (int) failureValue);
            Send(uuids, command);
        }

        public static void DmxDimmerCurve(object uuids, DmxDimmerCurve dimmerCurveValue)
        {
            var command = new BoxCommand();
            command.AddParam(24, (int) dimmerCurveValue);
            Send(uuids, command);
        }

        public static void DmxACFailure(object uuids, DmxAcFailure value)
        {
            var command = new BoxCommand();
            command.AddParam(45, (int) value);
            Send(uuids, command);
        }

        public static void DmxAddress(object uuids, int addressValue)
        {
            var command = new BoxCommand();
            command.AddParam(1, addressValue);
            Send(uuids, command);
        }

        public static void DmxProfile(object uuids, DmxPixels pixels, DmxStrobe strobe, DmxTable table, DmxFan fan)
        {
            var command = new BoxCommand();

            // Each profile part is included only when it differs from its None value, so a caller
            // can change one part and leave the rest alone; fan reuses id 28, the same one
            // Fresnel_DmxFan sends.
            if (pixels != DmxPixels.None)
            {
                command.AddParam(41, (int) pixels);
            }

            if (strobe != DmxStrobe.None)
            {
                command.AddParam(42, (int) strobe);
            }

            if (table != DmxTable.None)
            {
                command.AddParam(40, (int) table);
            }

            if (fan != DmxFan.None)
            {
                command.AddParam(28, (int) fan);
            }

            // If every argument was None the command has no parameters; execution breaks into an
            // attached debugger, but the empty command is still sent.
            if (command.Params.Count == 0)
            {
                Debugger.Break();
            }

            Send(uuids, command);
        }

        private static void Send(object uuids, BoxCommand command)
        {
            CoreService.Current.SendCommandForLights(uuids.Cast(), command);
        }

        private static IEnumerable<long> Cast(this object uuids)
        {
            // A boxed long becomes a one-element sequence; a boxed int does not match this
            // pattern, so a single uuid must be passed as a long.
            if (uuids is long single)
            {
                return new[] {single};
            }

            // Any IEnumerable<long>, such as a long[] or a List<long>, is returned as the same
            // instance.
            if (uuids is IEnumerable<long> many)
            {
                return many;
            }

            // Any other argument, including null, breaks into the debugger and yields null, which
            // is then passed on to SendCommandForLights.
            Debugger.Break();
            return null;
        }
    }
}
