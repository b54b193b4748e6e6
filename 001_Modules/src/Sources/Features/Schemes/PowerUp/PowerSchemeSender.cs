/*
 * Sends power-related settings: the runtime from preferences, a daily standby time, and blackout
 * on or off. Each method stops the current transmission before sending its command through
 * CoreService. Runtime and blackout target all lights only when a flag or preference asks for it,
 * while the standby schedule goes out as a no-target command.
 */
using System;
using Selbelor.Selmerel.Types;
using Selbelor.Selmerel.Types.Interfaces;

// ReSharper disable once CheckNamespace
namespace JaldaLin
{
    public static class PowerSchemeSender
    {
        public static void SendRuntime(bool toAllLights)
        {
            var command = new BoxCommand();
            if (toAllLights) command.AddTarget(TargetFactory.Create(TargetTypes.All));
            float seconds = SelmerelPref.runtime;
            // The cast applies before the multiply, so 2.5 seconds becomes 2 × 32768 = 65536; the
            // same runtime also goes out under parameter 55, converted by PowerSchemeConvert.
            command.AddParam(2061, $"{(int) seconds * 32768}");
            command.AddParam(55, PowerSchemeConvert.FromRuntime(seconds));
            CoreService.Current.StopTransmit();
            CoreService.Current.SendCommand(command);
        }

        public static void SendStandbySchedule(UTC_ALARM_STANDBY type, StandbySchedule schedule)
        {
            long deltaTime = 0;
            if (schedule.Active)
            {
                DateTime now = DateTime.Now;
                // Finds the next occurrence of the scheduled time; at 22:00 a 21:30 schedule moves
                // to tomorrow, and its Unix time in seconds is sent. An inactive schedule leaves
                // deltaTime at 0.
                DateTime then = now.Date.AddHours(schedule.Hour).AddMinutes(schedule.Minute);
                if (now > then)
                    then = then.AddDays(1);
                DateTimeOffset dt = new DateTimeOffset(then.ToUniversalTime());
                deltaTime = dt.ToUnixTimeSeconds();
            }

            // 16 hex digits of the time followed by 4 hex digits of the standby type.
            string finalString = $""
                                 + $"{deltaTime:X16}"
                                 + $"{(int) type:X4}";

            CoreService.Current.StopTransmit();
            var command = new BoxCommand {IsNoTargetCommand = true};
            command.AddParam(5010, finalString);
            CoreService.Current.SendCommand(command);
        }

        public static void SetPowerDown()
        {
            SendBlackout(true);
        }

        public static void SetPowerUp()
        {
            SendBlackout(false);
        }

        private static void SendBlackout(bool blackout)
        {
            var command = new BoxCommand();
            if (PowerSchemePref.SendToAllLights) command.AddTarget(TargetFactory.Create(TargetTypes.All));
            // The blackout flag goes out as the text "1" or "0" under parameter 38, the id that
            // Standby in LightCommandSender sends as an int.
            command.AddParam(38, blackout ? "1" : "0");
            CoreService.Current.StopTransmit();
            CoreService.Current.SendCommand(command);
        }
    }
}
