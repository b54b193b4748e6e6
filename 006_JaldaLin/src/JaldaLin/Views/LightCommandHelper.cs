/*
 * Builds BoxCommand objects for per-light settings and sends most of them through
 * CoreService.Current.SendCommandForLights with the target uuids. Most settings have a single-uuid
 * overload that wraps the uuid in a one-element collection and forwards to the collection
 * overload, so each command is built in one place. Values go out either as plain integers under a
 * numeric key or as hex strings. The theft alarm values come from SelmerelPref, and
 * SendAlarmCommandToAll is the one method that sends through SendCommand instead of addressing
 * lights.
 */
using System.Collections.Generic;
using System.Text;

namespace JaldaLin
{
    public class LightCommandHelper : Helper
    {
        public static void SendChangeLightNameCommand(long uuid, string name, long masterPin, bool locked, bool isTemporaryName = false)
        {
            var command = GetChangeLightNamCommand(uuid, name, masterPin, locked, isTemporaryName);
            CoreService.Current.SendCommandForLights(new[] { uuid }, command);
        }

        /// <summary>
        /// The parameter string is the uuid, the master pin and a flag byte, followed by the name
        /// bytes, all as lowercase hex. The name is encoded with code page 850 at one byte per
        /// character, and each byte becomes two hex digits, so "AB" gives "4142". The x8 format is
        /// a minimum width: uuid 0x1A2B becomes "00001a2b", and values needing more than eight
        /// digits are written in full.
        /// </summary>
        private static BoxCommand GetChangeLightNamCommand(long uuid, string name, long masterPin, bool locked, bool isTemporaryName)
        {
            var bytes = Encoding.GetEncoding(850).GetBytes(name);
            var sb = new StringBuilder();

            foreach (var b in bytes)
            {
                sb.AppendFormat("{0:x2}", b);
            }

            var nameString = sb.ToString();
            // The flag byte starts at 0x00. BitUtils.SetBit is given bit index 0 for a locked name
            // and index 1 for a temporary name.
            byte lockByte = 0x00;

            if (locked)
            {
                lockByte = BitUtils.SetBit(lockByte, 0);
            }

            if (isTemporaryName)
            {
                lockByte = BitUtils.SetBit(lockByte, 1);
            }

            var parameterString = $"{uuid:x8}{masterPin:x8}{lockByte:x2}{nameString}";

            // The uuid is carried inside the parameter string. The command is marked
            // IsNoTargetCommand, but it is still sent to that one uuid through
            // SendCommandForLights.
            var command = new BoxCommand { IsNoTargetCommand = true };
            command.AddParam(600, parameterString);
            return command;
        }

        public static void SendChangeMasterPinCommand(long uuid, int oldPin, int newPin)
        {
            SendChangeMasterPinCommand(new List<long>() {  uuid }, oldPin, newPin);
        }

        private static void SendChangeMasterPinCommand(IEnumerable<long> uuids, int oldPin, int newPin)
        {
            var command = new BoxCommand();
            // Both pins are written as eight lowercase hex digits: an old pin of 1234 and a new
            // pin of 5678 give "000004d20000162e".
            command.AddParam(611, $"{oldPin:x8}{newPin:x8}");
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendUnpairCrmxLightsSettingsCommand(long uuid)
        {
            SendUnpairCrmxLightsSettingsCommand(new List<long> { uuid });
        }

        public static void SendUnpairCrmxLightsSettingsCommand(IEnumerable<long> uuids)
        {
            var command = new BoxCommand();
            command.AddParam(811, null);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendTurnBy180LightCommand(long uuid, bool toggled)
        {
            SendTurnBy180LightsCommand(new List<long> { uuid }, toggled);
        }

        public static void SendTurnBy180LightsCommand(IEnumerable<long> uuids, bool toggled)
        {
            var command = new BoxCommand();
            command.AddParam(26, toggled ? 1 : 0);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendUnbondBluetoothLightCommand(long uuid)
        {
            SendUnbondBluetoothLightsCommand(new List<long> { uuid });
        }

        public static void SendUnbondBluetoothLightsCommand(IEnumerable<long> uuids)
        {
            var command = new BoxCommand();
            command.AddParam(813, null);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendResetLightsCommand(long uuid)
        {
            SendResetLightsCommand(new List<long> { uuid });
        }

        public static void SendResetLightsCommand(IEnumerable<long> uuids)
        {
            var command = new BoxCommand();
            command.AddParam(810, null);
            CoreService.Current.SendCommandForLights(uuids, command);
            // LayersBroadcastStarter.StartAutomaticAfterOneMinute is called only after the reset
            // command has been handed to CoreService.
            LayersBroadcastStarter.StartAutomaticAfterOneMinute();
        }

        /// <summary>
        /// The arguments here are (runtime, uuid), the reverse of the collection overload's (uuids,
        /// runtime).
        /// </summary>
        public static void SendRuntimeCommand(int runtime, long uuid)
        {
            SendRuntimeCommand(new List<long> { uuid }, runtime);
        }

        public static void SendRuntimeCommand(IEnumerable<long> uuids, int runtime)
        {
            var command = new BoxCommand();
            // Runtime is scaled by 32768, a left shift of 15 bits, so runtime 3 sends 98304. The
            // product fits in an int only while runtime is at most 65535.
            command.AddParam(2061, runtime * 32768);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendTheftAlarmCommand(long uuid, bool isAlarmEnabled)
        {
            SendTheftAlarmCommand(new List<long> { uuid }, isAlarmEnabled);
        }

        public static void SendTheftAlarmCommand(IEnumerable<long> uuids, bool isAlarmEnabled)
        {
            var command = CreateTheftAlarmCommand(isAlarmEnabled ? 1 : 0);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendByLaterCommand(long uuid, int valueCode)
        {
            SendByLaterCommand(new List<long> { uuid }, valueCode);
        }

        public static void SendByLaterCommand(IEnumerable<long> uuids, int valueCode)
        {
            var command = new BoxCommand();
            command.AddParam(38, valueCode);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        /// <summary>
        /// Reuses the theft alarm payload, but first stops the current transmission with
        /// StopTransmit(true) and then sends the single command through SendCommand instead of
        /// addressing lights.
        /// </summary>
        public static void SendAlarmCommandToAll(int arm)
        {
            var command = CreateTheftAlarmCommand(arm);
            CoreService.Current.StopTransmit(true);
            CoreService.Current.SendCommand(command, true, 0, false);
        }

        /// <summary>
        /// With arm 0, only key 5000 = 0 is added, so disarming sends no event, siren or
        /// sensitivity values. Any nonzero arm first adds 5001 (event bits), 5002 (siren state from
        /// SelmerelPref) and 5003 (sensitivity), and then adds 5000 last.
        /// </summary>
        private static BoxCommand CreateTheftAlarmCommand(int arm)
        {
            var command = new BoxCommand();

            if (arm != 0)
            {
                var alarmEvent = BuildAlarmEvent();
                var alarmSiren = (int)SelmerelPref.alarm_siren_state;
                var alarmSensitivity = BuildAlarmSensitivity();

                command.AddParam(5001, alarmEvent);
                command.AddParam(5002, alarmSiren);
                command.AddParam(5003, alarmSensitivity);
            }

            command.AddParam(5000, arm);
            return command;
        }

        /// <summary>
        /// Starts from 0x2FFF and adds bits that do not overlap it, so each addition acts as an OR:
        /// permanent adds 0x8000, and blink adds 0x4000 and 0x1000. Neither flag gives 0x2FFF,
        /// blink alone gives 0x7FFF, and both give 0xFFFF.
        /// </summary>
        private static int BuildAlarmEvent()
        {
            var permanent = SelmerelPref.alarm_permanent;
            var blink = SelmerelPref.alarm_blink;
            var event1 = 0x2FFF;

            if (permanent)
            {
                event1 += 0x8000;
            }

            if (blink)
            {
                event1 += 0x4000;
                event1 += 0x1000;
            }

            return event1;
        }

        /// <summary>
        /// Sends 1 minus the stored preference, so a preference of 0 sends 1 and a preference of 1
        /// sends 0. Bit 128 is added only when the result is 4, which is a preference of -3, giving
        /// 132.
        /// </summary>
        private static int BuildAlarmSensitivity()
        {
            var alarmSensitivity = SelmerelPref.alarm_sensitivity;
            alarmSensitivity = 1 - alarmSensitivity;

            if (alarmSensitivity == 4)
            {
                alarmSensitivity |= 128;
            }

            return alarmSensitivity;
        }

        public static void SendPowerModeCommand(IEnumerable<long> uuids)
        {
            var command = new BoxCommand();
            // Key 705 always carries the fixed value 43638; the method takes no mode argument.
            command.AddParam(705, 43638);
            CoreService.Current.SendCommandForLights(uuids, command);
        }

        public static void SendPowerModeCommand(long uuid)
        {
            SendPowerModeCommand(new List<long> { uuid });
        }
    }
}
