/*
 * Reads and sends the theft alarm and control panel lock state. Lock and alarm share the stored
 * siren state: locking stores the lock siren state and also sets alarm_armed, so
 * IsControlPanelLocked is true while IsTheftAlarmArmed is false.
 */
using System.Collections.Generic;

namespace JaldaLin
{
    public static class AlarmHelper
    {
        public static bool IsControlPanelLocked()
        {
            return SelmerelPref.alarm_siren_state == silent_state_t.ALARM_SIREN_LOCK;
        }

        public static bool IsTheftAlarmArmed()
        {
            return SelmerelPref.alarm_armed && SelmerelPref.alarm_siren_state != silent_state_t.ALARM_SIREN_LOCK;
        }

        /// <summary>
        /// A null uuids means all lights: the prefs are updated and the command is broadcast after
        /// transmit is stopped. When uuids are given, only those lights are addressed and the prefs
        /// stay unchanged. Parameter 5002 is added only when locking.
        /// </summary>
        public static void SetControlPanelLock(bool locked, IEnumerable<long> uuids = null)
        {
            var cmd = new BoxCommand();

            bool isAll = uuids == null;
            var mode = locked ? silent_state_t.ALARM_SIREN_LOCK : silent_state_t.ALARM_SIREN_OFF;

            if (isAll)
            {
                SelmerelPref.alarm_siren_state = mode;
                SelmerelPref.alarm_armed = locked;
            }
            if (locked)
                cmd.AddParam(5002, (int)mode);

            cmd.AddParam(5000, locked ? 1 : 0);

            if (isAll)
            {
                CoreService.Current.StopTransmit(true, 0);
                CoreService.Current.SendCommand(cmd, true, 0);
            }
            else
            {
                CoreService.Current.SendCommandForLights(uuids, cmd);
            }
        }

        public static void SendTheftAlarmToAll(int arm)
        {
            var cmd = CreateTheftAlarmCommand(arm);

            CoreService.Current.StopTransmit(true, 0);
            CoreService.Current.SendCommand(cmd, true, 0);
        }

        /// <summary>
        /// An arm value of 0 gives a command with only parameter 5000. Any other value adds the
        /// events, the siren state and the threshold first.
        /// </summary>
        public static BoxCommand CreateTheftAlarmCommand(int arm)
        {
            var cmd = new BoxCommand();

            if (arm != 0)
            {
                var events = BuildEvents();
                var siren = (int)SelmerelPref.alarm_siren_state;
                var threshold = BuildThreshold();
                cmd.AddParam(5001, events);
                cmd.AddParam(5002, siren);
                cmd.AddParam(5003, threshold);
            }

            cmd.AddParam(5000, arm);
            return cmd;
        }

        private static int BuildEvents()
        //Bit(15) MOTION, Bit(14) SHOCK, Bit(12) "Blink"
        {
            var permanent = SelmerelPref.alarm_permanent;
            var blink = SelmerelPref.alarm_blink;

            const int motion = 1 << 15;//32768
            const int shock = 1 << 14;//16384
            const int blinkHelper = 1 << 12;//4096
            // Starts from 12287 (0x2FFF), which is all 16 bits except the three flags. Permanent
            // alone gives 45055, blink alone gives 32767, and both give 65535.
            int events = 65535 & ~blinkHelper & ~shock & ~motion;

            if (permanent)
                events |= motion;

            if (blink)
                events |= shock | blinkHelper;

            return events;
        }

        private static int BuildThreshold()
        {
            // The stored sensitivity is subtracted from 1, so 0 gives 1 and 1 gives 0. A result of
            // exactly 4 also gets bit 7 set, giving 132.
            var threshold = SelmerelPref.alarm_sensitivity;
            threshold = 1 - threshold;
            if (threshold == 4)
                threshold |= 1 << 7;
            return threshold;
        }
    }
}
